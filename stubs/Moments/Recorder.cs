// Stand-in for the Moments GIF recorder plug-in (not available here): keeps the last frames, writes them to a file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Moments
{
    public class Recorder : MonoBehaviour
    {
        public Action OnPreProcessingDone;
        public Action<int, float> OnFileSaveProgress;
        public Action<int, string> OnFileSaved;

        [SerializeField] private int _width = 320;
        [SerializeField] private int _height = 180;
        [SerializeField] private int _maxFrames = 60;

        private static int _lastSaveId;
        private readonly Queue<RenderTexture> _frames = new Queue<RenderTexture>();
        private bool _isRecording;

        public void Record()
        {
            _isRecording = true;
        }

        public void Pause()
        {
            _isRecording = false;
        }

        public void Save()
        {
            Pause();
            StartCoroutine(WriteFrames(++_lastSaveId));
        }

        public void SaveGIF()
        {
            Save();
        }

        public Queue<RenderTexture> GetGifTextures()
        {
            return _frames;
        }

        // The oldest frame's texture is reused once the queue is full.
        private void Update()
        {
            if (!_isRecording)
            {
                return;
            }

            // Frames here are blank textures that are never drawn to, unlike Moments, which copies
            // the camera image into each one; the .gif written below holds a text list, not GIF
            // data.
            RenderTexture frame = _frames.Count >= _maxFrames ? _frames.Dequeue() : new RenderTexture(_width, _height, 0);
            frame.name = "frame " + Time.frameCount + " at " + Time.time.ToString("0.000");
            _frames.Enqueue(frame);
        }

        private IEnumerator WriteFrames(int id)
        {
            var frames = new List<string>();
            foreach (RenderTexture frame in _frames)
            {
                frames.Add(frame.name + " " + _width + "x" + _height);
            }

            Directory.CreateDirectory(Application.persistentDataPath);
            string path = Path.Combine(Application.persistentDataPath,
                "Recording-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + id + ".gif");
            File.WriteAllText(path, "FRAMES " + frames.Count + "\n");
            OnPreProcessingDone?.Invoke();

            for (int i = 0; i < frames.Count; i++)
            {
                yield return null;
                File.AppendAllText(path, frames[i] + "\n");
                OnFileSaveProgress?.Invoke(id, (i + 1) / (float)frames.Count);
            }

            OnFileSaved?.Invoke(id, path);
        }
    }
}
