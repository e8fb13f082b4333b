/*
 * Drives two cameras, top and bottom, over separate serial channels, and holds their colour gain
 * levels in a two-by-four table. Init must succeed before any other call: it finds both ports,
 * opens one serial object per camera, and checks that each camera answers. Every command is a text
 * line ending in a carriage return. GetResponse then collects the reply until the camera prints
 * its "USER>" prompt. The four serial fields are shared by every method, and Shutdown resets them
 * so that Init can run again.
 */
using BFModule;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace FentaRen
{
    public class CLCom : ManagedCLCommCLAllSerial
    {
        /// <summary>
        /// Serial channel of the top camera, on board port 0; GetCam returns it for camera number
        /// 0.
        /// </summary>
        public ManagedCLCommCLAllSerial m_clserial1 = null;
        /// <summary>
        /// Serial channel of the bottom camera, on board port 1; GetCam returns it for any camera
        /// number other than 0.
        /// </summary>
        public ManagedCLCommCLAllSerial m_clserial2 = null;
        /// <summary>
        /// Camera number of the top camera once Init finds it, and -1 before that; it also selects
        /// row 0 of CGainLevels.Levels when gains are set.
        /// </summary>
        int m_topPort = -1;
        int m_bottomPort = -1;

        public CLCom()
        {

        }

        /// <summary>
        /// Finalizer closes any open ports if the object is collected without Shutdown being
        /// called.
        /// </summary>
        ~CLCom()
        {
            Shutdown();
        }

        /// <summary>
        /// Closes the serial ports of both cameras and forgets which ports Init found, so a
        /// later Init starts again.
        /// Parameters:
        /// Returns       : void
        /// </summary>
        public void Shutdown()
        {
            if(m_clserial1 != null)
            {
                m_clserial1.serialClose();
                m_clserial1 = null;
            }
            if(m_clserial2 != null)
            {
                m_clserial2.serialClose();
                m_clserial2 = null;
            }
            m_topPort = -1;
            m_bottomPort = -1;
        }


        /// <summary>
        /// Gain levels of both the top and bottom cameras.
        /// </summary>
        /// <returns>Gain levels read from the cameras. Setting the value writes the levels to both cameras.</returns>
        public CGainLevels GainLevels
        {
            get
            {
                // After a successful Init the ports are 0 and 1, so the top reply fills row 0 and
                // the bottom reply fills row 1 of the new object.
                string topGains = GetCLBoardGain(m_topPort);
                string bottomGains = GetCLBoardGain(m_bottomPort);

                return new CGainLevels(topGains, bottomGains);
            }

            set
            {
                // Each call sends only its own row of value.Levels, indexed by the port number; if
                // the top camera fails, the exception stops the bottom camera from being written.
                SetCLBoardGain(m_topPort, value);
                SetCLBoardGain(m_bottomPort, value);
            }
        }
        /// <summary>
        /// Stores the current camera settings in user set SetNumber on both cameras, and returns
        /// true only if both saves succeed.
        /// </summary>
        public bool SaveUserSet(int SetNumber = 1)
        {
            bool B = false;
            // Both saves run before the results are combined, so the bottom camera is still saved
            // when the top save fails.
            bool T = SaveCLBoardGain(0, SetNumber);
            B = SaveCLBoardGain(1, SetNumber);

            return T && B;
        }

        /// <summary>
        /// Sends an arbitrary command to one camera and discards its reply; failures are shown to
        /// the user in a message box instead of being thrown, and the method returns false.
        /// </summary>
        public bool SendCommand(string Cmd, int portNumber)
        {
            bool r = false;
            if (!IsInitialized())
            {
                return false;
            }

            ManagedCLCommCLAllSerial cport = GetCam(portNumber);

            try
            {
                cport.serialWrite(Cmd + "\r", 1000);
                // Allows 4000 ms of silence rather than the default 2000, for commands that take
                // longer to answer.
                GetResponse(portNumber, 4000);
                r = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("Unable to send command '" + Cmd + "' - " + e.Message);
            }
            return r;
        }


        /// <summary>
        /// Sends the user-set save command to one camera; like SendCommand, it reports failure
        /// through a message box and a false result.
        /// </summary>
        private bool SaveCLBoardGain(int portNumber, int setNumber)
        {
            bool r = false;
            if (!IsInitialized())
            {
                return false;
            }

            ManagedCLCommCLAllSerial cport = GetCam(portNumber);

            try
            {
                cport.serialWrite(string.Format("uss {0}\r", setNumber), 1000);
                GetResponse(portNumber);

                r = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("Unable to save CL Board gain - " + e.Message);
            }
            return r;
        }


        /// <summary>
        /// Checks only that both serial objects exist, so it is already true inside Init once they
        /// are created, before any port has been probed.
        /// </summary>
        public bool IsInitialized()
        {
            if(m_clserial1 == null || m_clserial2 == null)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Initialize communications with the hardware cameras, CL Boards connected by USB.
        /// Will throw an exception if fewer than the expected 2 ports are found, or if
        /// either camera cannot be reached. If this function completes successfully, we have
        /// established a communication channel with the cameras.
        /// </summary>
        /// <returns></returns>
        public void Init()
        {

            // A second call does nothing once both serial objects exist, which a failed call does
            // not leave behind.
            if (IsInitialized())
            {
                return;
            }
            uint uiNumCoaxPorts = getNumPorts();
            if (uiNumCoaxPorts == 0)
            {
                // no coax port was found
                throw new Exception("No camera communication ports found.");
            }
            else if (uiNumCoaxPorts == 1)
            {
                // only 1 coax port was found
                throw new Exception("Only 1 camera communication port found.  Expected 1 per camera.");
            }
            else if (uiNumCoaxPorts >= 2)
            {
                // Both objects are created before the loop so that GetResponse, which goes through
                // GetCam, can read from them while the cameras are probed.
                m_clserial1 = new ManagedCLCommCLAllSerial();
                m_clserial2 = new ManagedCLCommCLAllSerial();
                // we found 2 coax port(s)
                for (int i = 0; i < uiNumCoaxPorts; i++)
                {
                    string vendor = "";
                    string desc = "";
                    uint bytesAvail = 0;
                    // The vendor and description strings are the only things used to match a port
                    // to a camera; bytesAvail is read but not used.
                    getPortInfo((uint)i, ref vendor, ref desc, ref bytesAvail);
                    
                    if (vendor == "BitFlow, Inc.")
                    {
                        // Top and bottom are told apart only by the BitFlow port description. The
                        // serial object is opened on board port 0 or 1, and m_topPort keeps that
                        // camera number, whatever the enumeration index i.
                        if (desc == "Port #0") // hard stop, can't get around it.
                        {
                            m_topPort = 0;

                            try
                            {
                                m_clserial1.bfSerialInit(0);
                            }
                            catch (Exception e)
                            {
                                Shutdown();
                                throw new Exception("Unable to initialize top camera communication.", e);
                            }
                            
                            // The counter advances only on a failed reply, and the throw happens
                            // when it reaches 3, so the camera gets three tries. The sequence is
                            // fail, fail, fail: attempts 1, 2, 3, then the exception.
                            for (int attempts = 0; attempts < 4; )
                            {
                                // Sends an escape character followed by a carriage return; any
                                // reply ending in the prompt within 250 ms of silence counts as
                                // contact.
                                m_clserial1.serialWrite("\x1b\r", 1000);

                                bool bReplied = true;
                                try
                                {
                                    
                                    GetResponse(0, 250);                                   
                                }
                                catch (Exception e)
                                {
                                   
                                    bReplied = false;
                                    attempts++;
                                }
                                if (bReplied) break;

                                if (attempts == 3)
                                {
                                    Shutdown();
                                    throw new Exception("Unable to establish communication channel with top camera.");
                                }
                            }
                        }
                        else if (desc == "Port #1") // hard stop, can't get around it
                        {
                            m_bottomPort = 1;
                            try
                            {
                                m_clserial2.bfSerialInit(1);
                            }
                            catch (Exception e)
                            {
                                Shutdown();
                                throw new Exception("Unable to initialize bottom camera communication.", e);
                            }
                            // Same three-try probe as for the top camera, sent on the bottom
                            // camera's channel.
                            for (int attempts = 0; attempts < 4; )
                            {
                                m_clserial2.serialWrite("\x1b\r", 1000);

                                bool bReplied = true;
                                try
                                {
                                    GetResponse(1, 250);                                    
                                }
                                catch (Exception e)
                                {
                                    bReplied = false;
                                    attempts++;
                                }
                                if (bReplied) break;

                                if (attempts == 3)
                                {
                                    Shutdown();
                                    throw new Exception("Unable to establish communication channel with bottom camera.");
                                }
                            }
                        }
                    }
                }

                // A port list with no matching description leaves a camera number at -1, which
                // makes this check fail even though enough ports were counted.
                if((m_topPort < 0) || (m_bottomPort < 0))
                {
                    string errPort = "";
                    if(m_topPort < 0)
                    {
                        errPort = "top";
                    }
                    if(m_bottomPort < 0)
                    {
                        // With both missing, the message reads "No port found for top or bottom
                        // camera."
                        errPort += errPort.Length == 0 ? "bottom" : " or bottom";
                    }
                    Shutdown();
                    throw new Exception("No port found for " + errPort + " camera.");
                }

                
            }
        }

        /// <summary>
        /// Reads the gain levels of the camera on the given port.
        /// </summary>
        /// <returns>The camera's response to the gain query.</returns>
        private string GetCLBoardGain(int portNumber)
        {
            if(!IsInitialized())
            {
                throw new Exception(string.Format("Unable to retrieve new gain levels for port {0} - Camera not initialized.", portNumber));
            }
            try
            {
                ManagedCLCommCLAllSerial cport = GetCam(portNumber);

                // The reply to this query is the text that the CGainLevels string constructor
                // parses, one value per line.
                cport.serialWrite("get 'ssg\r", 1000);

                return GetResponse(portNumber);
            }
            catch (Exception e)
            {
                // Only the inner message is kept, so the original exception and its stack trace
                // are not attached.
                throw new Exception(string.Format("Unable to retrieve gain levels for port {0} - {1}", portNumber, e.Message));
            }
        }

        private void SetCLBoardGain(int portNumber, CGainLevels Levels)
        {
            if (!IsInitialized())
            {
                throw new Exception(string.Format("Unable to set new gain levels for port {0} - Camera not initialized.", portNumber));
            }
            try
            {
                ManagedCLCommCLAllSerial cport = GetCam(portNumber);

                // One command per channel, numbered 1 to 4 on the camera, and each waits for the
                // prompt before the next is sent. A gain of 1.2345 for channel 0 becomes "SSG 1
                // F1.23".
                for(int i = 0; i < CGainLevels.ChannelCount; i++)
                {
                    // Invariant culture keeps a dot as the decimal separator whatever the
                    // machine's regional settings are.
                    string cmd = string.Format("SSG {0} F{1}\r", i+1, Math.Round(Levels.Levels[portNumber, i], 2).ToString(CultureInfo.InvariantCulture) );
                    cport.serialWrite(cmd, 1000);

                    GetResponse(portNumber);
                }
                
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Unable to set new gain levels for port {0} - {1}", portNumber, e.Message));
            }
        }

        /// <summary>
        /// Maps a camera number to its serial object: 0 gives the top channel and every other value
        /// gives the bottom one.
        /// </summary>
        private ManagedCLCommCLAllSerial GetCam(int CameraNum)
        {
            if (CameraNum == 0)
            {
                return m_clserial1;
            }
            return m_clserial2;
        }
        /// <summary>
        /// Collects a camera's reply until it ends in the "USER&gt;" prompt, and returns the text
        /// before the prompt. It throws if the reply contains "???" or if no prompt arrives.
        /// </summary>
        private string GetResponse(int Camera, int Timeout = 2000)
        {
            string r = "";
            string v = "";
            bool received = false;

            ManagedCLCommCLAllSerial comPort = GetCam(Camera);
            // Returns an empty string without throwing when the camera's serial object has not
            // been created.
            if (comPort == null)
                return v;
            
            Stopwatch sw = new Stopwatch();
            sw.Start();

            // Timeout measures silence, not total time: the stopwatch restarts whenever bytes
            // arrive, so a steady trickle of data can keep the loop running longer than Timeout.
            while (sw.Elapsed.TotalMilliseconds < Timeout )
            {
                if (comPort.getNumBytesAvail() > 0)
                {
                    r += comPort.bfSerialReadString(comPort.getNumBytesAvail());
                    sw.Restart();
                    // The length test keeps Substring in range, since the prompt is five
                    // characters long.
                    if (r.Length > 4 && r.Substring(r.Length - 5) == "USER>")
                    {
                        received = true;
                        v = r.Substring(0, r.Length - 5);
                        break;
                    }
                }
                else
                {
                    // Polls every 10 ms while no bytes are waiting.
                    Thread.Sleep(10);
                }
            }

            // Removes one leading line break. For example, "\r\n0\r\n1.5\r\nUSER>" leaves v as
            // "\r\n0\r\n1.5\r\n" and then "0\r\n1.5\r\n".
            if (v.Length > 1 && v.Substring(0, 2) == "\r\n")
            {
                v = v.Substring(2);
            }
            // This check comes before the timeout check, so an error marker is reported even in a
            // reply that never reached the prompt.
            if (v.Contains("???"))
            {
                throw new Exception((string.Format("Error sending command to camera: '{0}'", v)));
                
            }
            if (!received)
            {
                throw new Exception(string.Format("Error, timeout waiting for response from camera: '{0}'", v));
            }

            return v;
        }

        [Serializable]
        public class CGainLevels
        {
            public const int HeadCount = 2;
            public const int ChannelCount = 4;

            [XmlArray(ElementName = "Levels", IsNullable = true )]
            public double[,] Levels;  //[Head][Color]

            [XmlArray(ElementName = "AdjustmentInTolerance", IsNullable = true )]
            public bool[,] AdjustmentInTolerance; //[Head][Color]

            public CGainLevels()
                : this(0.0, false)
            {

            }
            public CGainLevels(double Red, double Green, double Blue, double IR, bool DefaultAdjustmentInTolerance = false)
            {
                Levels = new double[HeadCount, ChannelCount];
                AdjustmentInTolerance = new bool[HeadCount, ChannelCount];
                SetLevels(Red, Green, Blue, IR, DefaultAdjustmentInTolerance);
            }

            public CGainLevels(double initialLevel, bool DefaultAdjustmentInTolerance = false)
            {
                Levels = new double[HeadCount, ChannelCount];
                AdjustmentInTolerance = new bool[HeadCount, ChannelCount];
                SetLevels(initialLevel, initialLevel, initialLevel, initialLevel, DefaultAdjustmentInTolerance);
            }

            /// <summary>
            /// Replaces both arrays with new ones instead of writing into the old ones, so a
            /// reference taken earlier to Levels or AdjustmentInTolerance no longer sees the
            /// object's values.
            /// </summary>
            public void SetLevels(double Red, double Green, double Blue, double IR, bool DefaultAdjustmentInTolerance = false)
            {
                Levels = new double[HeadCount, ChannelCount];
                AdjustmentInTolerance = new bool[HeadCount, ChannelCount];
                for(int h = 0; h < HeadCount; h++)
                {
                    Levels[h, 0] = Red;
                    Levels[h, 1] = Green;
                    Levels[h, 2] = Blue;
                    Levels[h, 3] = IR;

                    for(int c = 0; c < ChannelCount; c++)
                    {
                        AdjustmentInTolerance[h, c] = DefaultAdjustmentInTolerance;
                    }
                }
            }

            /// <summary>
            /// Parses the two camera replies into rows 0 and 1. Each reply is split on
            /// Environment.NewLine, so it must use that line ending, and it needs at least five
            /// lines, the first of which is skipped.
            /// </summary>
            public CGainLevels(string topGains, string bottomGains)
                :this()
            {
                try
                {
                    string[] topValues = topGains.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.None);
                    //remove the first value "0" and convert the result to a double value
                    for (int i = 0; i < ChannelCount; i++)
                    {
                        // Fewer than five lines raises IndexOutOfRangeException, and text that is
                        // not a number raises FormatException; either one reaches the caller
                        // through the rethrow below. The tolerance flags keep their false default
                        // from this().
                        Levels[0, i] = Convert.ToDouble(topValues[i + 1], CultureInfo.InvariantCulture);
                    }

                    string[] bottomValues = bottomGains.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.None);
                    //remove the first value "0" and convert the result to a double value
                    for (int i = 0; i < ChannelCount; i++)
                    {
                        Levels[1, i] = Convert.ToDouble(bottomValues[i + 1], CultureInfo.InvariantCulture);
                    }
                }
                catch(Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// Copies every level and flag into fresh arrays, so later changes to Source do not
            /// affect the copy.
            /// </summary>
            public CGainLevels(CGainLevels Source)
                : this()
            {
                for (int h = 0; h < HeadCount; h++)
                {
                    for (int c = 0; c < ChannelCount; c++)
                    {
                        Levels[h, c] = Source.Levels[h, c];
                        AdjustmentInTolerance[h, c] = Source.AdjustmentInTolerance[h,c];
                    }
                }
            }

            /// <summary>
            /// Exact comparison of levels only, with no rounding; the flags are ignored.
            /// </summary>
            public bool DoLevelsMatch(CGainLevels Comp)
            {
                for(int h = 0; h < CGainLevels.HeadCount; h++)
                {
                    for(int c = 0; c < CGainLevels.ChannelCount; c++)
                    {
                        if(Levels[h,c] != Comp.Levels[h,c])
                        {
                            return false;
                        }
                    }
                }
                return true;
            }

            public override bool Equals(object obj)
            {
                if (obj == null) return false;
                if (this.GetType() != obj.GetType()) return false;
                return Equals((CGainLevels)obj);
            }

            public bool Equals(CGainLevels obj)
            {
                // Check for null values and compare run-time types.
                if (obj == null)
                    return false;

                if (ReferenceEquals(this, obj))
                    return true;

                // Cast flattens the two-dimensional arrays in row-major order, so the positions
                // line up head by head and channel by channel.
                var flat1 = Levels.Cast<double>().Select(item => item).ToArray();
                var flat2 = obj.Levels.Cast<double>().Select(item => item).ToArray();

                return flat1.Length == flat2.Length && flat1.SequenceEqual(flat2);
            }

            /// <summary>
            /// Compares levels after rounding to two decimals, the precision SetCLBoardGain sends.
            /// For example, 1.234 and 1.231 both become 1.23 and count as equal.
            /// </summary>
            public bool EqualsCamera(CGainLevels obj)
            {
                if (obj == null)
                    return false;
                if (ReferenceEquals(this, obj))
                    return true;

                var flat1 = Levels.Cast<double>().Select(item => Math.Round(item,2)).ToArray();
                var flat2 = obj.Levels.Cast<double>().Select(item => Math.Round(item, 2)).ToArray();
                return flat1.Length == flat2.Length && flat1.SequenceEqual(flat2);
            }

            /// <summary>
            /// Hashes the level values that Equals compares, so equal objects hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                // The multiply and add wrap on overflow in an unchecked context. Values equal
                // under EqualsCamera but not under Equals can hash differently.
                return Levels.Cast<double>().Aggregate(17, (hash, item) => hash * 31 + item.GetHashCode());
            }

            /// <summary>
            /// Calls to this method are left out of builds that do not define DEBUG.
            /// </summary>
            [System.Diagnostics.Conditional("DEBUG")]
            public void Write()
            {
                using (var stream = new FileStream(@"C:\Scanner\iNSIGHT 1500c\Normalization.txt", System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write))
                {
                    // OpenOrCreate together with a seek to the end makes each call add a line
                    // instead of overwriting the file.
                    stream.Seek(0, SeekOrigin.End);
                    using (var writer = new StreamWriter(stream))
                    {
                        // The line holds the eight levels and then the eight flags, each in
                        // row-major order and separated by tabs.
                        var results = Levels.Cast<double>().Select(val => string.Format("{0}", val)).ToList();
                        results.AddRange(AdjustmentInTolerance.Cast<bool>().Select(val=> string.Format("{0}",val)));


                        writer.WriteLine(string.Join("\t", results));
                    }
                }
            }

        }
        
    }

}
