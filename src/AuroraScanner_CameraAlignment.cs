/*
 * Opens two frame grabbers on Load, at index 0 for the top camera and index 1 for the bottom,
 * starts looped acquisition on both, then lets a timer drive RefreshImages. Each refresh triggers
 * one frame from each grabber and averages its lines into a single 2048-pixel profile. From that
 * profile it rewrites a 900x150 targeting bitmap and two 200x150 zoom bitmaps, which are shown in
 * the picture boxes. The six bitmaps are allocated once and overwritten on every refresh. A frame
 * error sets m_bFrameError, which keeps the timer stopped. On closing, CleanUp stops acquisition
 * and frees both grabbers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BufferAcquisition;
using System.Threading;

using System.Runtime.InteropServices;
using System.Drawing.Imaging;

namespace FentaRen
{
    public partial class AuroraScanner_CameraAlignment : Form
    {
        /// <summary>
        /// Null until Load creates the grabbers; FreeFrameGrabberObject sets them back to null, and
        /// CleanUp relies on that null check.
        /// </summary>
        private CircularAcquisition m_TopFrameGrabber = null;
        private CircularAcquisition m_BottomFrameGrabber = null;
        /// <summary>
        /// 24bpp, so each pixel is three bytes stored blue, green, red. A 900-pixel row is 2700
        /// bytes, which is a multiple of 4, so the stride equals the 2700-byte row buffer built in
        /// BuildCameraBitmaps.
        /// </summary>
        private Bitmap m_BmpTopCameraTargeting = new Bitmap(900, 150, PixelFormat.Format24bppRgb);
        private Bitmap m_BmpBottomCameraTargeting = new Bitmap(900, 150, PixelFormat.Format24bppRgb);
        /// <summary>
        /// Zoom bitmaps are 200 wide: 20 source pixels magnified 10 times. A 600-byte row also has
        /// no stride padding.
        /// </summary>
        private Bitmap m_BmpTopCameraZoomed = new Bitmap(200, 150, PixelFormat.Format24bppRgb);
        private Bitmap m_BmpBottomCameraZoomed = new Bitmap(200, 150, PixelFormat.Format24bppRgb);
        private Bitmap m_BmpTopCameraZoomedRight = new Bitmap(200, 150, PixelFormat.Format24bppRgb);
        private Bitmap m_BmpBottomCameraZoomedRight = new Bitmap(200, 150, PixelFormat.Format24bppRgb);
        /// <summary>
        /// Set by GetImageData when a frame fails, so RefreshImages leaves the timer stopped.
        /// </summary>
        private bool m_bFrameError = false;

        /// <summary>
        /// The timer stays off until Load has started acquisition. The 10 ms interval replaces the
        /// designer's 2000. Selecting index 0 (Red) gives the channel switch in BuildCameraBitmaps
        /// a valid case from the first frame.
        /// </summary>
        public AuroraScanner_CameraAlignment()
        {
            InitializeComponent();
            tmrRefresh.Enabled = false;
            tmrRefresh.Interval = 10;
            comboSrc.SelectedIndex = 0;
        }

        /// <summary>
        /// A null grabber is skipped, leaving that camera's bitmaps unchanged. Otherwise SEL_TRIG
        /// is pulsed high, held for 5 ms and dropped, and the method waits up to 100 for a frame. A
        /// stop event is ignored silently, and any other non-success return is thrown and caught
        /// below.
        /// </summary>
        private void GetImageData(CircularAcquisition Grabber, Bitmap TargetingBmp, Bitmap ZoomedLeftBmp, Bitmap ZoomedRightBmp, bool bFlipPixels)
        {
            if (Grabber != null)
            {
                try
                {
                    BufferInfo info = new BufferInfo();
                    WaitFrameDoneReturns r = WaitFrameDoneReturns.ACQ_STATUS_16;   // bogus, because 0 and 65545 are valid returns

                    Grabber.BFRegPoke(Grabber.BFRegId("SEL_TRIG"), 1);
                    Thread.Sleep(5);
                    Grabber.BFRegPoke(Grabber.BFRegId("SEL_TRIG"), 0);

                    // acquire image
                    r = Grabber.WaitForFrameDone(100, ref info);

                    if (r == WaitFrameDoneReturns.WAITFRAMEDONE_SUCCESS)
                    {
                        // process image
                        BuildCameraBitmaps(info, TargetingBmp, ZoomedLeftBmp, ZoomedRightBmp, bFlipPixels);

                        // The buffer is marked empty only after BuildCameraBitmaps has copied out
                        // its data, so the circular acquisition can refill it.
                        Grabber.SetBufferStatus(info.m_BufferNumber, BufferStatus.BUFFER_EMPTY);
                    }
                    else if (r != WaitFrameDoneReturns.STOP_EVENT_DETECTED)
                    {
                        // error
                        throw (new Exception(String.Concat("Error code: ", r.ToString(), " returned waiting for capture to complete.")));
                    }
                }
                catch (Exception ex)
                {
                    // Errors stop here and do not reach RefreshImages' catch. RefreshImages then
                    // leaves the timer stopped, and the bottom camera is still read after a top
                    // failure.
                    m_bFrameError = true;
                    MessageBox.Show(String.Concat("WaitForFrameDone exception: ", ex.Message));
                }
            }
        }

        /// <summary>
        /// Turns one grabbed buffer into three bitmaps. Ten lines of 2048 pixels, 4 bytes per
        /// pixel, are averaged into one profile, contrast-stretched, optionally reversed, and then
        /// painted as grey rows with coloured markers.
        /// </summary>
        private void BuildCameraBitmaps(BufferInfo Buffer, Bitmap TargetsBMP, Bitmap LeftZoomedBMP, Bitmap RightZoomedBMP, bool bFlipPixels)
        {
            Rectangle rect;
            System.Drawing.Imaging.BitmapData bmpData;
            IntPtr ptr;
            int nStrideSize;
            int iFrameAverage = 10;
            int iWidth = 2048;
            byte[] bytePixeldata = new byte[900 * 3];
            byte[] data = new byte[iWidth];
            byte[] dataSingle = new byte[iWidth * 4 * iFrameAverage];
            int[] arStartPositions = new int[] { 0, (iWidth - 300) / 2, iWidth - 300 };
            int iStartCopyPixel = 0;
            int iPixelStrideCount = iWidth * 4;
            int iPixelStride = 0;
            // Indexes follow the combo order: Red, Infra Red, Green, Blue. The colour channels are
            // read as interleaved triples from the first 6144 bytes of each line. Infra red is
            // read as the contiguous 2048 bytes that follow.
            switch (comboSrc.SelectedIndex)
            {
                case 0:
                    iStartCopyPixel = 0;
                    iPixelStride = 3;
                    break;
                case 1:
                    iStartCopyPixel = iWidth * 3;
                    iPixelStride = 1;
                    break;
                case 2:
                    iStartCopyPixel = 1;
                    iPixelStride = 3;
                    break;
                case 3:
                    iStartCopyPixel = 2;
                    iPixelStride = 3;
                    break;
            }

            // Copies 2048*4*10 = 81920 bytes, which are all ten lines.
            Marshal.Copy(Buffer.m_BufData, dataSingle, 0, iWidth * 4 * iFrameAverage);

            int iPixVal;
            for (int i = 0, j = iStartCopyPixel; i < iWidth; i++)
            {
                iPixVal = 0;
                for (int j2 = 0; j2 < iFrameAverage; j2++)
                {
                    // Each line is 8192 bytes, so the same pixel is found at j, j+8192 and so on.
                    // Integer division truncates: values 100 to 109 sum to 1045 and average to
                    // 104.
                    iPixVal = iPixVal + dataSingle[j2 * iPixelStrideCount + j];
                }
                iPixVal = iPixVal / iFrameAverage;
                data[i] = (byte)iPixVal;

                // With stride 3 the last index read is 3*2047 = 6141, still inside the colour
                // triples.
                j = j + iPixelStride;
            }

            int start = 0;
            int pos = 0;

            int pos2 = 0;
            double dMax = 0;
            double dMin = 255;

            // get largest and smallest pixel values
            for (int i = 0; i < iWidth; i++)
            {
                if (data[i] > dMax)
                {
                    dMax = data[i];
                }
                if (data[i] < dMin)
                {
                    dMin = data[i];
                }
            }
            // when true, scale buffer so largest value is 255 and smallest is lowered
            if (dMax - dMin > 30)
            {
                // scale data so we maximize range of data values for display
                dMax = dMax - dMin;
                // increase scale so lowest value will be 0 and highest will be 255
                double dScaleFactor = 255 / dMax;
                double dOffset = dMin;
                for (int i = 0; i < iWidth; i++)
                {
                    // subtract the offset of the lowest value in the buffer and scale
                    data[i] = (byte)((data[i] - dOffset) * dScaleFactor);
                }
            }

            // when true, reverse image
            if (bFlipPixels == true)
            {
                // Reverses the profile, so bottom-camera pixel 0 becomes index 2047.
                byte[] invData = new byte[iWidth];
                int iMax = data.Length - 1;
                for (int i = 0; i < iWidth; i++)
                {
                    invData[i] = data[(iMax - i)];
                }
                data = invData;
            }

            // scale and repeat horizontally, to create 900x150 pixel image
            for (int next = 0; next < 3; next++)
            {
                pos = arStartPositions[next];
                for (int i = 0; i < 300; i++)
                {
                    start = i * 3;
                    bytePixeldata[pos2 + start + 0] = data[pos];
                    bytePixeldata[pos2 + start + 1] = data[pos];
                    bytePixeldata[pos2 + start + 2] = data[pos];
                    pos++;
                }

                pos2 += 900;
            }

            // Each call paints two pixels red, 299–300 and 599–600, marking the joins between the
            // three segments.
            SetRGB(bytePixeldata, 299, Color.Red, 2);
            SetRGB(bytePixeldata, 599, Color.Red, 2);

            rect = new Rectangle(0, 0, TargetsBMP.Width, TargetsBMP.Height);
            bmpData = TargetsBMP.LockBits(rect, ImageLockMode.ReadWrite, TargetsBMP.PixelFormat);
            ptr = bmpData.Scan0;
            nStrideSize = Math.Abs(bmpData.Stride);
            // The same row is copied into all 150 lines.
            for (int i = 0; i < 150; i++)
            {
                Marshal.Copy(bytePixeldata, 0, ptr, nStrideSize);
                ptr += nStrideSize;
            }
            TargetsBMP.UnlockBits(bmpData);
            int iMag = 10;

            int targetLeft = 4;

            int iMidPt = 4;

            rect = new Rectangle(0, 0, LeftZoomedBMP.Width, LeftZoomedBMP.Height);
            bmpData = LeftZoomedBMP.LockBits(rect, ImageLockMode.ReadWrite, LeftZoomedBMP.PixelFormat);
            pos = 0;
            pos2 = 0;
            // 200/10 = 20 source pixels, 0 to 19. Each is written as 30 bytes, which is 10
            // identical grey pixels. This overwrites only the first 600 bytes of the shared row
            // buffer.
            for (int loop = 0; loop < LeftZoomedBMP.Width / iMag; loop++)
            {
                for (int i2 = 0; i2 < iMag * 3; i2++)
                {
                    bytePixeldata[pos2++] = data[pos];
                }
                pos++;
            }

            ptr = bmpData.Scan0;
            nStrideSize = Math.Abs(bmpData.Stride);
            for (int i = 0; i < LeftZoomedBMP.Height; i++)
            {
                Marshal.Copy(bytePixeldata, 0, ptr, nStrideSize);
                ptr += nStrideSize;
            }

            // The marker at pixel 40 (10*4), three pixels wide, sits at the start of source pixel
            // 4. The row is modified only after all 150 lines were filled, so the blue mark
            // appears in the top 20 lines only.
            pos2 = iMag * targetLeft;
            SetRGB(bytePixeldata, pos2, Color.Blue, 3);
            ptr = bmpData.Scan0;
            for (int i = 0; i < 20; i++)
            {
                Marshal.Copy(bytePixeldata, 0, ptr, nStrideSize);
                ptr += nStrideSize;
            }

            LeftZoomedBMP.UnlockBits(bmpData);
            rect = new Rectangle(0, 0, RightZoomedBMP.Width, RightZoomedBMP.Height);
            bmpData = RightZoomedBMP.LockBits(rect, ImageLockMode.ReadWrite, RightZoomedBMP.PixelFormat);
            // Reads backwards from 2047 to 2028, so the right zoom is mirrored: the profile's last
            // pixel is at the left edge. The marker at pixel 40 therefore shows source pixel 2043.
            pos = iWidth - 1;
            pos2 = 0;
            for (int loop = 0; loop < RightZoomedBMP.Width / iMag; loop++)
            {
                for (int i2 = 0; i2 < iMag * 3; i2++)
                {
                    bytePixeldata[pos2++] = data[pos];
                }
                pos--;
            }

            ptr = bmpData.Scan0;
            nStrideSize = Math.Abs(bmpData.Stride);
            for (int i = 0; i < RightZoomedBMP.Height; i++)
            {
                Marshal.Copy(bytePixeldata, 0, ptr, nStrideSize);
                ptr += nStrideSize;
            }

            pos2 = iMag * iMidPt;
            SetRGB(bytePixeldata, pos2, Color.Blue, 3);
            ptr = bmpData.Scan0;
            for (int i = 0; i < 20; i++)
            {
                Marshal.Copy(bytePixeldata, 0, ptr, nStrideSize);
                ptr += nStrideSize;
            }

            RightZoomedBMP.UnlockBits(bmpData);

        }

        /// <summary>
        /// inPos is a pixel index, so byte offset = inPos*3. Colour bytes are written B, G, R to
        /// match 24bpp memory order. iNum consecutive pixels are painted; the caller must keep
        /// (inPos+iNum)*3 within the array.
        /// </summary>
        private void SetRGB(byte[] arRGB, int inPos, Color c, int iNum = 1)
        {
			int pos = inPos * 3;

            for (int i = 0; i < iNum; i++)
            {
                arRGB[pos++] = c.B;
                arRGB[pos++] = c.G;
                arRGB[pos++] = c.R;
            }
        }

        private void DisplayImage(PictureBox img, Bitmap bmp)
        {
            Graphics g = Graphics.FromImage(bmp);

            // draw reference lines
            SolidBrush brush = new SolidBrush(Color.Blue);
            // The 3-pixel bars at x 149–151, 449–451 and 749–751 straddle the centre of each
            // 300-pixel segment (150, 450, 750). They are drawn in the bottom 20 and top 20 rows.
            g.FillRectangle(brush, new Rectangle(149, 130, 3, 20));
            g.FillRectangle(brush, new Rectangle(449, 130, 3, 20));
            g.FillRectangle(brush, new Rectangle(749, 130, 3, 20));
            g.FillRectangle(brush, new Rectangle(149, 0, 3, 20));
            g.FillRectangle(brush, new Rectangle(449, 0, 3, 20));
            g.FillRectangle(brush, new Rectangle(749, 0, 3, 20));
            g.Flush();
            brush.Dispose();
            g.Dispose();
            // The same Bitmap instance is reassigned every tick; Invalidate requests a repaint of
            // its changed contents.
            img.Image = bmp;
            img.Invalidate();
        }

        private void DisplayImageZoomed(PictureBox img, Bitmap bmp, bool bOutboard)
        {
            Graphics g = Graphics.FromImage(bmp);

            g.Flush();
            g.Dispose();

            // The zoom markers were already written into the pixels by BuildCameraBitmaps, so
            // nothing is drawn here.
            img.Image = bmp;
            img.Invalidate();
        }

        private void RefreshImages()
        {
            // Stops ticks while this runs, so a message box or DoEvents cannot start a second
            // refresh. The saved state is restored at the end, unless a frame failed.
            bool bEnabled = tmrRefresh.Enabled;
            tmrRefresh.Enabled = false;
            // Only the bottom camera is flipped. Errors in GetImageData are caught inside it, so
            // this catch sees only failures from the display steps.
            try
            {
                GetImageData(m_TopFrameGrabber, m_BmpTopCameraTargeting, m_BmpTopCameraZoomed, m_BmpTopCameraZoomedRight, false);
                DisplayImage(picTopCamera, m_BmpTopCameraTargeting);
                DisplayImageZoomed(picZoomTopCam, m_BmpTopCameraZoomed, false);
                DisplayImageZoomed(picZoomTopCamRight, m_BmpTopCameraZoomedRight, true);

                // bottom Camera
                GetImageData(m_BottomFrameGrabber, m_BmpBottomCameraTargeting, m_BmpBottomCameraZoomed, m_BmpBottomCameraZoomedRight, true);
                DisplayImage(picBottomCamera, m_BmpBottomCameraTargeting);
                DisplayImageZoomed(picZoomBottomCam, m_BmpBottomCameraZoomed, false);
                DisplayImageZoomed(picZoomBottomCamRight, m_BmpBottomCameraZoomedRight, true);
            }
            catch (Exception ex)
            {
                tmrRefresh.Enabled = false;
                MessageBox.Show(String.Concat("An error occurred capturing the image.", Environment.NewLine, ex.Message));
                tmrRefresh.Enabled = true;
            }
            finally
            {
                // Lets the paint messages queued by Invalidate run between ticks.
                Application.DoEvents();
            }
            // Nothing in this class resets m_bFrameError, so after one failed frame refreshing
            // stays off for the life of the form.
            tmrRefresh.Enabled = bEnabled && !m_bFrameError;
        }

        private void tmrRefresh_Tick(object sender, EventArgs e)
        {
            RefreshImages();
        }

        /// <summary>
        /// msg names the grabber being created so the message can report Top or Bottom. It is still
        /// "Bottom" if StartAcquisition throws.
        /// </summary>
        private void AuroraScanner_CameraAlignment_Load(object sender, EventArgs e)
        {
            string msg = "";
            try
            {
                // Top Cam
                msg = "Top";
                m_TopFrameGrabber = CreateFrameGrabberObject(0);

                // Bottom Cam
                msg = "Bottom";
                m_BottomFrameGrabber = CreateFrameGrabberObject(1);

                // start acquiring images
                m_TopFrameGrabber.StartAcquisition(AcqControlOptions.ACQ_CONTINUOUS | AcqControlOptions.ACQ_LOOP);
                m_BottomFrameGrabber.StartAcquisition(AcqControlOptions.ACQ_CONTINUOUS | AcqControlOptions.ACQ_LOOP);

                tmrRefresh.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Concat("Unable to create ", msg, " Frame Grabber.", Environment.NewLine, ex.Message));
                // CleanUp frees whatever was created and leaves both fields null, so a later
                // CleanUp from FormClosing does nothing.
                CleanUp();
                this.Close();
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Closing goes through FormClosing, which runs CleanUp.
            Close();
        }

        private void CleanUp()
        {
            // The timer goes off first so no tick uses a grabber during teardown. Acquisition is
            // stopped before each grabber is freed.
            tmrRefresh.Enabled = false;

            // stop acquiring images
            if (m_TopFrameGrabber != null)
                m_TopFrameGrabber.StopAcquisition(AcqControlOptions.ACQ_ALL_BUFFERS | AcqControlOptions.ACQ_TERMINATE);
            if (m_BottomFrameGrabber != null)
                m_BottomFrameGrabber.StopAcquisition(AcqControlOptions.ACQ_ALL_BUFFERS | AcqControlOptions.ACQ_TERMINATE);

            // release buffer acquisition objects
            FreeFrameGrabberObject(ref m_TopFrameGrabber);
            FreeFrameGrabberObject(ref m_BottomFrameGrabber);
        }

        /// <summary>
        /// Opens the board at GrabberIndex, sets the camera mode, runs Setup(2) and pokes CON68
        /// before checking IsBoardSetup. On failure the local grabber is freed before the throw, so
        /// the caller's field is never assigned.
        /// </summary>
        private CircularAcquisition CreateFrameGrabberObject(uint GrabberIndex)
        {
            CircularAcquisition Grabber = new CircularAcquisition();
            Grabber.Open(GrabberIndex, OpenOptions.OPEN_BOARD | OpenOptions.OPEN_M_SYSTEM_PROGRESSIVE | OpenOptions.OPEN_M_SYSTEM_HIGH_PERFORMANCE);
            Grabber.CameraMode = "Aurora_Triggered_Board_Driven";
            Grabber.Setup(2);

            Grabber.BFRegPoke(Grabber.BFRegId("CON68"), 8);

            if (!Grabber.IsBoardSetup())
            {
                FreeFrameGrabberObject(ref Grabber);
                throw (new Exception(String.Concat((GrabberIndex == 0) ? "Top" : "Bottom", " frame grabber board not setup properly.")));
            }
            return Grabber;
        }

        /// <summary>
        /// Passed by ref so the caller's field is nulled after Cleanup and Close. A null reference
        /// is ignored, so repeated calls are harmless.
        /// </summary>
        private void FreeFrameGrabberObject(ref CircularAcquisition Grabber)
        {
            if (Grabber != null)
            {
                Grabber.Cleanup();
                Grabber.Close();
                Grabber = null;
            }
        }

        /// <summary>
        /// Runs CleanUp for every close path: the Close button, the window frame, and Load's
        /// failure path.
        /// </summary>
        private void AuroraScanner_CameraAlignment_FormClosing(object sender, FormClosingEventArgs e)
        {
            CleanUp();
        }
    }
}
