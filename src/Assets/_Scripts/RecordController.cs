/*
 * Wraps a Moments Recorder on the same GameObject to capture gameplay as a GIF. Start wires the
 * recorder's callbacks and pauses it. StartRecording and StopRecording resume and pause capture,
 * SaveGIF writes the file, and GetGifPreview hands out the recorder's frame textures.
 */
using System.Collections.Generic;
using UnityEngine;
using Moments;

namespace Assets._Scripts
{
    public class RecordController : MonoBehaviour 
    {
        private Recorder _mRecorder;
        private float _mProgress;

        private ApplicationController _applicationController;
        
        public bool IsSaving { get; private set; }
        public string LastFile { get; private set; }
        
        private void Awake()
        {
            _applicationController = FindObjectOfType<ApplicationController>();
        }

        private void Start () 
        {
            _mRecorder = GetComponent<Recorder>();
            _mRecorder.OnPreProcessingDone = OnProcessingDone;
            _mRecorder.OnFileSaveProgress = OnFileSaveProgress;
            _mRecorder.OnFileSaved = OnFileSaved;
            // Paused right away, so nothing is captured until StartRecording is called.
            _mRecorder.Pause();

            IsSaving = false;
            LastFile = string.Empty;
        }

        private void OnProcessingDone ()
        {
        }

        private void OnFileSaveProgress(int id, float percent)
        {
            // Keeps the reported progress multiplied by 100.
            _mProgress = percent * 100;
        }

        private void OnFileSaved(int id, string filepath)
        {
            // IsSaving turns true once the recorder reports a written file, with LastFile holding
            // its path; Save sets it back to false before saving again.
            LastFile = filepath;
            IsSaving = true;
        }


        private void OnDestroy()
        {
        }


        public void StartRecording()
        {
            _mRecorder.Record();
        }

        public void StopRecording()
        {
            _mRecorder.Pause();
        }

        public void SaveGIF()
        {
            _mRecorder.SaveGIF();
        }

        private void Save()
        {
            IsSaving = false;
            _mRecorder.Save();
            _mProgress = 0;
        }

        public Queue<RenderTexture> GetGifPreview()
        {
            return _mRecorder.GetGifTextures();
        }
    }
}
