/*
 * Lets the user pick two calibration points on a downloaded drawing image and publishes them
 * through PubSub. A Drawing CalibrateStart clears earlier picks and, if no image is cached,
 * downloads the drawing's full PNG and large thumbnail on a background task, then scales the
 * display to fit 800 by 600. Left clicks set point A and then point B, right clicks near a marker
 * show its remove popup, and Done publishes both points as normalized and full-image-pixel values.
 * Cancel and result notifications clear the points, and a DrawingAndModel cancel also drops the
 * cached image so the next start downloads again.
 */
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using Point = System.Windows.Point;

namespace Veldalin.Vdc.Navisworks.ViewModelsPublish
{
    public class DrawingPickPointViewModel : BaseViewModel, IDisposable, IAddSheets, ISubscriber, ICalibrateCancel, ICalibrateStart, ICalibrateResult
    {
        #region Fields

        /// <summary>
        /// Set by AddSheets; DownloadImage reads its PNG and thumbnail URLs, so it must be assigned
        /// before a Drawing calibration starts a download.
        /// </summary>
        private VeldalinDrawing _drawing;
        /// <summary>
        /// Local file of the downloaded full image; null means no image is cached, which makes the
        /// next Drawing CalibrateStart download again.
        /// </summary>
        private string _fullImagePath;
        private string _largeThumbPath;
        /// <summary>
        /// Full-image pixels per displayed pixel, set by OnImageDownload and used by OnDoneClick to
        /// map picked points back to full-image pixels.
        /// </summary>
        private float _imageScale;

        private string _drawingImage;
        private bool _isLoading;
        private int _imageWidth;
        private int _imageHeight;
        private bool _doneButtonEnabled;

        /// <summary>
        /// Picked points in displayed-image coordinates, A from the first click and B from later
        /// clicks; null means not picked, and Done is enabled only when both are set.
        /// </summary>
        private Point2D _2dA;
        private Point2D _2dB;

        /// <summary>
        /// Marker positions (PP*) sit 11 units up and left of the click, and remove-popup positions
        /// (PR*) sit 20 units right and down from the marker.
        /// </summary>
        private double _ppax;
        private double _ppay;
        private double _prax;
        private double _pray;
        private double _ppbx;
        private double _ppby;
        private double _prbx;
        private double _prby;


        private double _pax;
        private double _pay;
        private double _pbx;
        private double _pby;

        private bool _pavis;
        private bool _parvis;
        private bool _pbvis;
        private bool _pbrvis;

        #endregion

        #region Properties


        public RelayCommand ImageClick { get; }

        public RelayCommand ImageRightClick { get; }

        public RelayCommand CancelClick { get; }

        public RelayCommand DoneClick { get; }

        public RelayCommand PARevClick { get; }

        public RelayCommand PBRevClick { get; }

        public string DrawingImage
        {
            get => _drawingImage;
            set { SetField(ref _drawingImage, value); }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set { SetField(ref _isLoading, value); }
        }

        public int ImageWidth
        {
            get => _imageWidth;
            set { SetField(ref _imageWidth, value); }
        }

        public int ImageHeight
        {
            get => _imageHeight;
            set { SetField(ref _imageHeight, value); }
        }

        public bool DoneButtonEnabled
        {
            get => _doneButtonEnabled;
            set { SetField(ref _doneButtonEnabled, value); }
        }

        public double PPAX
        {
            get => _ppax;
            set => SetField(ref _ppax, value);
        }

        public double PPAY
        {
            get => _ppay;
            set => SetField(ref _ppay, value);
        }

        public double PRAX
        {
            get => _prax;
            set => SetField(ref _prax, value);
        }

        public double PRAY
        {
            get => _pray;
            set => SetField(ref _pray, value);
        }

        public double PPBX
        {
            get => _ppbx;
            set => SetField(ref _ppbx, value);
        }

        public double PPBY
        {
            get => _ppby;
            set => SetField(ref _ppby, value);
        }

        public double PRBX
        {
            get => _prbx;
            set => SetField(ref _prbx, value);
        }

        public double PRBY
        {
            get => _prby;
            set => SetField(ref _prby, value);
        }



        public double PAX
        {
            get => _pax;
            set => SetField(ref _pax, value);
        }

        public double PAY
        {
            get => _pay;
            set => SetField(ref _pay, value);
        }

        public double PBX
        {
            get => _pbx;
            set => SetField(ref _pbx, value);
        }

        public double PBY
        {
            get => _pby;
            set => SetField(ref _pby, value);
        }

        public bool PAVis
        {
            get => _pavis;
            // ValidateDone runs on every assignment, so callers must update the point fields
            // before setting this flag for Done to reflect them.
            set { SetField(ref _pavis, value); ValidateDone(); }
        }

        public bool PARVis
        {
            get => _parvis;
            set => SetField(ref _parvis, value);
        }

        public bool PBVis
        {
            get => _pbvis;
            set { SetField(ref _pbvis, value); ValidateDone(); }
        }

        public bool PBRVis
        {
            get => _pbrvis;
            set => SetField(ref _pbrvis, value);
        }

        #endregion

        #region constructor

        public DrawingPickPointViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
        {
            // Subscribing lets PubSub call the calibrate start, cancel and result handlers and
            // AddSheets on this instance.
            PubSub.Instance.Subscribe(this);
            IsLoading = false;

            ImageClick = new RelayCommand((parameter) => OnImageClick(parameter));
            ImageRightClick = new RelayCommand((parameter) => OnImageRightClick(parameter));
            DoneClick = new RelayCommand(_ => OnDoneClick());
            CancelClick = new RelayCommand(_ => OnCancelClick());
            PARevClick = new RelayCommand(_ => OnPARevClick());
            PBRevClick = new RelayCommand(_ => OnPBRevClick());


            PAVis = false;
            PBVis = false;
            ImageWidth = 800;
            ImageHeight = 600;
            _imageScale = 1;
        }

        #endregion

        #region Methods

        public void OnDoneClick()
        {
            var imageWidth = _imageWidth;
            var imageHeight = _imageHeight;

            // Divides by the displayed size and flips Y so the origin is at the bottom left; on an
            // 800 by 600 display a pick at (200, 150) becomes (0.25, 0.75).
            var p1 = new Point2D(_2dA.X / imageWidth, (imageHeight - _2dA.Y) / imageHeight);
            var p2 = new Point2D(_2dB.X / imageWidth, (imageHeight - _2dB.Y) / imageHeight);
   
            PubSub.Instance.Publish(Notification.CalibrateEnd, CalibrationSource.Drawing, p1, p2);
            // Multiplies by _imageScale to give full-image pixels; with scale 2.5 the pick (200,
            // 150) becomes (500, 375).
            PubSub.Instance.Publish(Notification.CalibrateResult, CalibrationSource.Drawing, new Point2D(_2dA.X * _imageScale, _2dA.Y * _imageScale), new Point2D(_2dB.X * _imageScale, _2dB.Y * _imageScale));
        }

        public void OnCancelClick()
        {
            PubSub.Instance.Publish(Notification.CalibrateCancel, CalibrationSource.Drawing, null, null);
        }

        public void OnImageClick(object parameter)
        {
            var p = Mouse.GetPosition((IInputElement)parameter);

            // Any left click closes both remove popups before placing a point.
            PARVis = false;
            PBRVis = false;
            // The first click sets A; once A exists, each further click places or replaces B.
            if(_2dA == null)
            {
                // The point is stored before PAVis is set because the PAVis setter recomputes
                // DoneButtonEnabled from the points.
                _2dA = new Point2D(p.X, p.Y);
                PAX = p.X;
                PAY = p.Y;
                PPAX = PAX - 11;
                PPAY = PAY - 11;
                PAVis = true;
                return;
            }


            _2dB = new Point2D(p.X, p.Y);
            PBX = p.X;
            PBY = p.Y;
            PPBX = PBX - 11;
            PPBY = PBY - 11;
            PBVis = true;
        }

        public  void OnImageRightClick(object parameter)
        {
            var p = Mouse.GetPosition((IInputElement)parameter);

            var pas = false;
            var pbs = false;


            // A hit is any click within 10 units of the point on both axes, a square rather than a
            // circle.
            if (_2dA != null &&
                Math.Abs(p.X - _2dA.X) <= 10 &&
                Math.Abs(p.Y - _2dA.Y) <= 10)
            {
                pas = true;
            }

            if (_2dB != null &&
                Math.Abs(p.X - _2dB.X) <= 10 &&
                Math.Abs(p.Y - _2dB.Y) <= 10)
            {
                pbs = true;
            }

            // B is tested first, so a click near both markers opens only B's popup.
            if(pbs)
            {
                // The popup lands 9 units right and down from the click point, since the marker is
                // 11 units back; B at (100, 50) puts the popup at (109, 59).
                PRBX = PPBX + 20;
                PRBY = PPBY + 20;
                PBRVis = true;
                return;
            }

            if(pas)
            {
                PRAX = PPAX + 20;
                PRAY = PPAY + 20;
                PARVis = true;
                return;
            }


        }

        /// <summary>
        /// Only keeps the drawing; the image is fetched later, when a Drawing calibration starts.
        /// </summary>
        public void AddSheets(VeldalinDrawing drawing, BimLevel bimlevel)
        {
            _drawing = drawing;
        }

        private void ValidateDone()
        {
            DoneButtonEnabled = _2dA != null && _2dB != null;
        }

        public void CalibrateCancel(CalibrationSource source)
        {
            // Both sources clear the picks; setting the visibility flags after nulling the points
            // leaves Done disabled.
            if (source == CalibrationSource.Drawing || source == CalibrationSource.DrawingAndModel)
            {
                _2dA = null;
                _2dB = null;
                PAVis = false;
                PBVis = false;

            }

            // Only a combined cancel forgets the image paths and clears the displayed image,
            // forcing a fresh download next time.
            if (source == CalibrationSource.DrawingAndModel)
            {
                _fullImagePath = null;
                _largeThumbPath = null;
                DrawingImage = _fullImagePath;
                IsLoading = false;
            }
        }

        public void CalibrateStart(CalibrationSource source)
        {

            // Other sources are ignored here, so a DrawingAndModel start does not load the image.
            if (source == CalibrationSource.Drawing)
            {
                _2dA = null;
                _2dB = null;
                PAVis = false;
                PBVis = false;

                // Downloads only when nothing is cached and no download is running; a start during
                // a download just clears the points.
                if (IsLoading == false && _fullImagePath == null)
                {
                    IsLoading = true;

                    // Both files use fixed names in the add-sheet snapshot folder, so each
                    // download overwrites the previous drawing's files.
                    _fullImagePath = Path.Combine(SettingsHelper.GetAddSheetSnapPath(), @"Full.png");
                    _largeThumbPath = Path.Combine(SettingsHelper.GetAddSheetSnapPath(), @"Thumb.png");

                    // NotOnFaulted skips OnImageDownload when DownloadImage throws, so no Bitmap
                    // is opened from a missing file.
                    Task.Factory.StartNew(DownloadImage).ContinueWith(result => OnImageDownload(), TaskContinuationOptions.NotOnFaulted).IgnoreExceptions();
                }
                else if(IsLoading == false && _fullImagePath != null)
                {
                    // Reuses the cached file and only recomputes the display size and image.
                    OnImageDownload();
                }
            }
        }
        public void CalibrateResult(CalibrationSource source, Point2D p1, Point2D p2)
        {
            if (source == CalibrationSource.Drawing)
            {
                // After a drawing result the points are cleared but the cached image is kept for
                // the next start.
                CalibrateCancel(CalibrationSource.Drawing);
            }
        }

        private void DownloadImage()
        {
            try
            {


                var accessToken = OAuthHelper.Instance.AccessToken;

                using (var client = new WebClient())
                {
                    // The Authorization header is added only when OAuthHelper.SendsTokenTo accepts
                    // the PNG URL.
                    if (OAuthHelper.SendsTokenTo(_drawing.PngUrl))
                    {
                        client.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + accessToken);
                    }
                    client.DownloadFile(_drawing.PngUrl, _fullImagePath);
                    client.DownloadFile(_drawing.LargeThumbnailUrl, _largeThumbPath);
                }
            }
            catch (Exception e)
            {
                _logger.Error("Error downloading drawings", e);
                // Resetting the paths and IsLoading lets the next Drawing CalibrateStart try the
                // download again, and the rethrow faults the task so the continuation is skipped.
                _fullImagePath = null;
                _largeThumbPath = null;
                IsLoading = false;
                throw new FileNotFoundException();
            }
        }

        private void OnImageDownload()
        {
            using (Bitmap bmp = new Bitmap(_fullImagePath))
            {
                var height = bmp.Height;
                var width = bmp.Width;
                // Landscape images are fitted to 800 wide and others, square included, to 600
                // high: 2000 by 1000 gives scale 2.5 and 800 by 400, while 1200 by 1800 gives
                // scale 3 and 400 by 600.
                _imageScale = width > height ? width / 800f : height / 600f;
                ImageWidth = (int)(width / _imageScale);
                ImageHeight = (int)(height / _imageScale);
            }
            // The image path is published only after ImageWidth and ImageHeight are set, so the
            // view sizes it from the new values.
            DrawingImage = _fullImagePath;

            IsLoading = false;
        }

        private void OnPARevClick()
        {
            // Removing A also removes B, because the next left click would become A and B must
            // follow it.
            if (_pbvis)
            {
                PBVis = false;
                _2dB = null;
            }
            // Flags are cleared before the points are nulled, so Done is recomputed while B may
            // still be set.
            PAVis = false;
            _2dA = null;
            PARVis = false;
        }

        private void OnPBRevClick()
        {
            // B is nulled before PBVis changes so ValidateDone sees it as gone and disables Done.
            _2dB = null;
            PBVis = false;
            PBRVis = false;
        }


        #endregion

        #region IDisposable methods

        #region Fields

        private bool disposedValue = false; // To detect redundant calls

        #endregion

        /// <summary>
        /// Disposes the two picked Point2D objects only on explicit disposal; disposedValue makes
        /// later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_2dA != null)
                    {
                        _2dA.Dispose();
                    }

                    if (_2dB != null)
                    {
                        _2dB.Dispose();
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
