using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts
{
    /// <summary>
    /// Kept overlay shown between scenes. The image's GameObject is the overlay and holds the text.
    /// Fades run on unscaled time, so a slowed or frozen game does not hold them up.
    /// </summary>
    public class LoadingScreenController : MonoBehaviour
    {
        private const float FadeDuration = 0.3f;

        [SerializeField] private Image _image;
        [SerializeField] private Text _text;

        public void Show(System.Action onShown)
        {
            FadeIn(ScriptLocalization.Get("Loading"), onShown);
        }

        /// <summary>
        /// Names the level that loads; level ids count from 0, so id 2 reads as level 3.
        /// </summary>
        public void ShowWithText(int packId, int levelId, System.Action onShown)
        {
            FadeIn(ScriptLocalization.Get("Pack" + packId) + " - " + ScriptLocalization.Get("Level") + " " + (levelId + 1), onShown);
        }

        public void ShowGameWin(System.Action onShown)
        {
            FadeIn(ScriptLocalization.Get("GameWin"), onShown);
        }

        public void ShowWithoutAnimation()
        {
            KillFade();
            _text.text = ScriptLocalization.Get("Loading");
            _image.gameObject.SetActive(true);
            _image.color = WithAlpha(_image.color, 1);
            _text.color = WithAlpha(_text.color, 1);
        }

        public void Hide()
        {
            Hide(null);
        }

        public void Hide(System.Action onHidden)
        {
            Fade(0, delegate
            {
                _image.gameObject.SetActive(false);
                Call(onHidden);
            });
        }

        private void FadeIn(string text, System.Action onShown)
        {
            _text.text = text;
            _image.gameObject.SetActive(true);
            Fade(1, () => Call(onShown));
        }

        /// <summary>
        /// A running fade is killed first, so a fade-out cannot hide an overlay shown after it.
        /// </summary>
        private void Fade(float alpha, TweenCallback onComplete)
        {
            KillFade();
            _text.DOFade(alpha, FadeDuration).SetUpdate(true);
            _image.DOFade(alpha, FadeDuration).SetUpdate(true).OnComplete(onComplete);
        }

        private void KillFade()
        {
            DOTween.Kill(_image);
            DOTween.Kill(_text);
        }

        private static Color WithAlpha(Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }

        private static void Call(System.Action action)
        {
            if (null != action)
            {
                action();
            }
        }
    }
}
