using System;

namespace Cyneno
{
    /// <summary>
    /// Image button that toggles between two images. A tap flips Status and raises StatusChanged.
    /// </summary>
    public class DFCOnOffImageButton : DFCImageButton
    {
        private bool _status;
        private string _imageOnUri;
        private string _imageOffUri;

        public event EventHandler StatusChanged;

        public DFCOnOffImageButton(bool status)
        {
            _status = status;
            Clicked += (s, e) => StatusWithEvent = !Status;
        }

        public string ImageOnUri
        {
            get => _imageOnUri;
            set
            {
                _imageOnUri = value;
                UpdateImage();
            }
        }

        public string ImageOffUri
        {
            get => _imageOffUri;
            set
            {
                _imageOffUri = value;
                UpdateImage();
            }
        }

        /// <summary>
        /// Sets the state without raising StatusChanged.
        /// </summary>
        public bool Status
        {
            get => _status;
            set
            {
                _status = value;
                UpdateImage();
            }
        }

        /// <summary>
        /// Sets the state and raises StatusChanged.
        /// </summary>
        public bool StatusWithEvent
        {
            get => _status;
            set
            {
                Status = value;
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void UpdateImage()
        {
            Source = _status ? _imageOnUri : _imageOffUri;
        }
    }
}
