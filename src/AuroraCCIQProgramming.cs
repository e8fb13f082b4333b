/*
 * Reads and writes the LED brightness and paper sensor timing of a CCIQ board over a serial port,
 * and shows the board's hardware status. Every exchange goes through SendCommandToCCIQ, which
 * writes one framed command and gathers the reply into a shared buffer. The reply is complete when
 * a 0x06 byte arrives. The callers then read fixed positions of that buffer before the next
 * command clears it. On load, on Refresh and after each successful write, RefreshCCIQInfo queries
 * version, hardware status, LED config and timing in that order. It copies the board's values into
 * the numeric controls, which the public methods also use as the working copy of the timing
 * values.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;

namespace FentaRen
{
    public partial class AuroraCCIQProgramming : Form
    {
        /// <summary>
        /// Sent as the first byte of each frame.
        /// </summary>
        private enum CCIQ_Command : byte
        {
            SetMode = 0xF0,
            ChannelEnable = 0xF1,
            ChannelBrightness = 0xF2,
            AcquisitionSignalTiming = 0xF3,
            GetStatus = 0xFC
        }

        /// <summary>
        /// One numeric value means different things under different commands. For example, 0x01 is
        /// BottomIR for brightness, TimingTopLeading for timing and GetLEDConfig for status.
        /// </summary>
        private enum CCIQ_SubCommand : byte
        {
            TopWhite = 0x08,
            TopIR = 0x04,
            BottomWhite = 0x02,
            BottomIR = 0x01,
            TimingAllDefault = 0x00,
            TimingTopLeading = 0x01,
            TimingTopTrailing = 0x02,
            TimingBottomLeading = 0x03,
            TimingBottomTrailing = 0x04,
            GetVersion = 0x00,
            GetLEDConfig = 0x01,
            GetTimingConfig = 0x02,
            CCIQHardwareStatus = 0x03
        }

        /// <summary>
        /// Holds the reply bytes of the last command, without the terminating 0x06. It is zeroed at
        /// the start of every send, so its contents belong only to the most recent call.
        /// </summary>
        private Byte[] m_commandResponse;
        /// <summary>
        /// Number of valid bytes in m_commandResponse. It stays 0 when the terminator never
        /// arrives.
        /// </summary>
        private int m_commandResponseSize;
        private SerialPort _serialPort;

        /// <summary>
        /// The port is stored as given and not opened here. If it is closed, every command returns
        /// false.
        /// </summary>
        public AuroraCCIQProgramming(SerialPort Port)
        {
            _serialPort = Port;

            m_commandResponse = new byte[8192];
            m_commandResponseSize = 0;

            InitializeComponent();
        }

        /// <summary>
        /// Builds a frame from the command byte, then the sub-command and the value, each split
        /// into a low nibble tagged 0xD0 and a high nibble tagged 0xE0. For example,
        /// ChannelBrightness/TopWhite with value 125 (0x7D) sends F2 D8 E0 DD E7. The method
        /// returns true only when a 0x06 byte arrives before iWaitTime milliseconds pass.
        /// </summary>
        private bool SendCommandToCCIQ(CCIQ_Command Command, CCIQ_SubCommand subCommand, byte value, int iWaitTime = 1000)
        {
            Byte[] buffer = new byte[5];
            Byte[] buffer2 = new byte[2];

            int idx = 0;
            // Commands to serial port.

            if (!_serialPort.IsOpen)
            {
                return false;
            }

            // Drops bytes left over from earlier traffic so they are not taken as part of this
            // reply.
            _serialPort.DiscardInBuffer();

            Array.Clear(m_commandResponse, 0, m_commandResponse.Length);
            m_commandResponseSize = 0;

            buffer[0] = (byte)Command;
            buffer[1] = (byte)(0xD0 | ((byte)subCommand & 0x0f));
            buffer[2] = (byte)(0xE0 | (((byte)subCommand >> 4) & 0x0f));
            buffer[3] = (byte)(0xD0 | (value & 0x0f));
            buffer[4] = (byte)(0xE0 | ((value >> 4) & 0x0f));
            int iBufSize = 5;
            // Status queries send only the command and the two sub-command bytes; the value
            // nibbles are left off.
            if (Command == CCIQ_Command.GetStatus)
                iBufSize = 3;


            _serialPort.Write(buffer, 0, iBufSize);

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            // Polls the port and sleeps 10 ms whenever nothing is waiting. On timeout,
            // m_commandResponseSize stays 0 even if some bytes were stored.
            while (stopwatch.Elapsed.TotalMilliseconds < iWaitTime)
            {
                if (_serialPort.BytesToRead > 0)
                {
                    _serialPort.Read(buffer2, 0, 1);
                    // 0x06 ends the reply and is not stored. A lone 0x06 gives success with zero
                    // data bytes.
                    if (buffer2[0] == 0x06)
                    {
                        m_commandResponseSize = idx;
                        return true;
                    }
                    else
                    {
                        m_commandResponse[idx++] = buffer2[0];
                    }
                }
                else
                {
                    Thread.Sleep(10);
                }
            }
            return false;
        }

        /// <summary>
        /// Turns each byte from iStartPos up to the valid size into one character. For example,
        /// with size 5 and start 1, bytes 1 to 4 give a 4-character string. An empty string comes
        /// back when the start is at or past the size.
        /// </summary>
        private string ResponseToString(int iStartPos = 0)
        {
            string str;
            str = "";

            if (m_commandResponseSize <= iStartPos)
            {
                return str;
            }

            for (int i = iStartPos; i < m_commandResponseSize; i++)
            {
                str = str + Convert.ToChar(m_commandResponse[i]).ToString();
            }

            return str;
        }

        /// <summary>
        /// Same values the designer gives these controls. Only the controls change; nothing is sent
        /// to the board.
        /// </summary>
        private void btnDefault_Click(System.Object sender, System.EventArgs e)
        {
            ud_TopWhite.Value = 125;
            ud_BotWhite.Value = 125;
            ud_TopIR.Value = 182;
            ud_BotIR.Value = 182;
        }

        /// <summary>
        /// Writes top white, top IR, bottom white, then bottom IR, and stops at the first failure,
        /// so later channels stay unwritten. The controls' 0–255 range keeps each byte cast in
        /// range.
        /// </summary>
        private void btnLightSave_Click(System.Object sender, System.EventArgs e)
        {
            if (!this.SendCommandToCCIQ(CCIQ_Command.ChannelBrightness, CCIQ_SubCommand.TopWhite, (byte)ud_TopWhite.Value))
            {
                MessageBox.Show("Programming of CCIQ Top White brightness failed", "i1500c CCIQ");
                return;
            }

            if (!this.SendCommandToCCIQ(CCIQ_Command.ChannelBrightness, CCIQ_SubCommand.TopIR, (byte)ud_TopIR.Value))
            {
                MessageBox.Show("Programming of CCIQ Top IR brightness failed", "i1500c CCIQ");
                return;
            }

            if (!this.SendCommandToCCIQ(CCIQ_Command.ChannelBrightness, CCIQ_SubCommand.BottomWhite, (byte)ud_BotWhite.Value))
            {
                MessageBox.Show("Programming of CCIQ Bottom White brightness failed", "i1500c CCIQ");
                return;
            }

            if (!this.SendCommandToCCIQ(CCIQ_Command.ChannelBrightness, CCIQ_SubCommand.BottomIR, (byte)ud_BotIR.Value))
            {
                MessageBox.Show("Programming of CCIQ Bottom IR brightness failed", "i1500c CCIQ");
                return;
            }

            // Reads the values back from the board, so the controls show what was actually stored.
            RefreshCCIQInfo();

            MessageBox.Show("Light Source programming has completed.", "i1500c CCIQ");
        }

        private void btnSetSensorTimingDefault(System.Object sender, System.EventArgs e)
        {
            // Set Sensor Control values to their defaults.
            ResetTimingValuesToDefaults();
        }

        private void btnSetSensorTiming(System.Object sender, System.EventArgs e)
        {
            if (!ProgramSensorTimingIntoCCIQ())
            {
                MessageBox.Show("Programming of CCIQ Timing Failed.", "i1500c CCIQ");
                return;
            }

            RefreshCCIQInfo();

            MessageBox.Show("Sensor programming has completed.", "i1500c CCIQ");
        }

        /// <summary>
        /// Sends the four timing values in sub-command order 1 to 4 and returns false at the first
        /// send that fails.
        /// </summary>
        public bool ProgramSensorTimingIntoCCIQ()
        {
            if (!this.SendCommandToCCIQ(CCIQ_Command.AcquisitionSignalTiming, CCIQ_SubCommand.TimingTopLeading, (byte)numTopLead.Value))
            {
                return false;
            }

            if (!this.SendCommandToCCIQ(CCIQ_Command.AcquisitionSignalTiming, CCIQ_SubCommand.TimingTopTrailing, (byte)numTopTrail.Value))
            {
                return false;
            }

            if (!this.SendCommandToCCIQ(CCIQ_Command.AcquisitionSignalTiming, CCIQ_SubCommand.TimingBottomLeading, (byte)numBottomLead.Value))
            {
                return false;
            }

            if (!this.SendCommandToCCIQ(CCIQ_Command.AcquisitionSignalTiming, CCIQ_SubCommand.TimingBottomTrailing, (byte)numBottomTrail.Value))
            {
                return false;
            }

            return true;
        }

        private void btnClose_Click(System.Object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Gets the version and hardware status and writes them to the status label, then reloads
        /// the LED and timing controls from the board. Each failure shows a message box and stops
        /// the remaining steps.
        /// </summary>
        private void RefreshCCIQInfo()
        {
            string message;

            if (!this.SendCommandToCCIQ(CCIQ_Command.GetStatus, CCIQ_SubCommand.GetVersion, 0))
            {
                MessageBox.Show("Could not send version request command to CCIQ subsystem.  Unable to communicate.", "i1500c CCIQ");
                return;
            }

            // Byte 0 of the version reply is skipped; the rest is shown as text.
            message = "Version: " + this.ResponseToString(1);

            if (!this.SendCommandToCCIQ(CCIQ_Command.GetStatus, CCIQ_SubCommand.CCIQHardwareStatus, 0))
            {
                MessageBox.Show("Could not send hardware status request command to CCIQ subsystem.  Unable to communicate.", "i1500c CCIQ");
                return;
            }

            // A valid status reply starts with 0x03. Byte 1 carries bit 0x02 for the top head,
            // 0x01 for the bottom head and 0x04 for lighting power, and byte 2 bit 0x01 flags a
            // fan failure. For example, 0x07 with 0x00 reports every item as fine.
            if (m_commandResponse[0] != 0x03)
            {
                MessageBox.Show("CCIQ returned an incorrect response to the hardware status query.", "i1500c CCIQ");
                return;
            }

            message = message + "\r\r";
            if ((m_commandResponse[1] & 0x02) == 0x02)
            {
                message = message + "Top read head is properly installed.";
            }
            else
            {
                message = message + "** Top head is missing or installed improperly. **";
            }

            message = message + "\r";
            if ((m_commandResponse[1] & 0x01) == 0x01)
            {
                message = message + "Bottom read head is properly installed.";
            }
            else
            {
                message = message + "** Bottomread  head is missing or installed improperly. **";
            }

            message = message + "\r";
            if ((m_commandResponse[1] & 0x04) == 0x04)
            {
                message = message + "Lighting system power is on.";
            }
            else
            {
                message = message + "** Lighting system power is off. **";
            }

            message = message + "\r";
            if ((m_commandResponse[2] & 0x01) == 0x01)
            {
                message = message + "** Fan/Cooling system failure. **";
            }
            else
            {
                message = message + "Fan/Cooling system operating normally.";
            }

            // The label is set before the LED and timing reads, so the status stays visible even
            // if those reads fail.
            lblVersion.Text = message;

            if (!ReadLEDInfoFromBoard())
            {
                MessageBox.Show("Could not read the LED power information from the CCIQ subsystem.", "i1500c CCIQ");
                return;
            }

            if (!ReadTimingInfoFromBoard())
            {
                MessageBox.Show("Could not read the sensor timing information from the CCIQ subsystem.", "i1500c CCIQ");
                return;
            }
        }


        /// <summary>
        /// A valid LED reply starts with 0x07. Bytes 3 to 6 are top white, top IR, bottom white and
        /// bottom IR. Note that the IR and white positions alternate, unlike the order of the
        /// controls.
        /// </summary>
        public bool ReadLEDInfoFromBoard()
        {
            if (!this.SendCommandToCCIQ(CCIQ_Command.GetStatus, CCIQ_SubCommand.GetLEDConfig, 0))
            {
                return false;
            }

            if (m_commandResponse[0] != 0x07)
            {
                return false;
            }

            ud_TopWhite.Value = m_commandResponse[3];
            ud_TopWhite.Text = m_commandResponse[3].ToString();
            ud_BotWhite.Value = m_commandResponse[5];
            ud_BotWhite.Text = m_commandResponse[5].ToString();
            ud_TopIR.Value = m_commandResponse[4];
            ud_TopIR.Text = m_commandResponse[4].ToString();
            ud_BotIR.Value = m_commandResponse[6];
            ud_BotIR.Text = m_commandResponse[6].ToString();

            return true;
        }

        /// <summary>
        /// A valid timing reply starts with 0x05. Bytes 1 to 4 are top lead, top trail, bottom lead
        /// and bottom trail, the same order as the programming sub-commands.
        /// </summary>
        public bool ReadTimingInfoFromBoard()
        {
            if (!this.SendCommandToCCIQ(CCIQ_Command.GetStatus, CCIQ_SubCommand.GetTimingConfig, 0))
            {
                return false;
            }

            if (m_commandResponse[0] != 0x05)
            {
                return false;
            }

            numTopLead.Value = m_commandResponse[1];
            numTopLead.Text = m_commandResponse[1].ToString();
            numTopTrail.Value = m_commandResponse[2];
            numTopTrail.Text = m_commandResponse[2].ToString();
            numBottomLead.Value = m_commandResponse[3];
            numBottomLead.Text = m_commandResponse[3].ToString();
            numBottomTrail.Value = m_commandResponse[4];
            numBottomTrail.Text = m_commandResponse[4].ToString();

            return true;
        }

        /// <summary>
        /// Copies the controls, not the board, so it saves whatever was last read or typed. It
        /// always returns true.
        /// </summary>
        public bool BackupCCIQTimingValues()
        {
            backup_numTopLead = (int)numTopLead.Value;
            backup_numTopTrail = (int)numTopTrail.Value;
            backup_numBottomLead = (int)numBottomLead.Value;
            backup_numBottomTrail = (int)numBottomTrail.Value;
            return true;
        }

        /// <summary>
        /// -1 marks a value that was never backed up, so this returns false until
        /// BackupCCIQTimingValues has run. Restoring changes only the controls; nothing is sent to
        /// the board.
        /// </summary>
        public bool RestoreBackupCCIQTimingValues()
        {
            if ((backup_numTopLead == -1) ||
                (backup_numTopTrail == -1) ||
                (backup_numBottomLead == -1) ||
                (backup_numBottomTrail == -1))
            {
                return false;
            }

            numTopLead.Value = backup_numTopLead;
            numTopTrail.Value = backup_numTopTrail;
            numBottomLead.Value = backup_numBottomLead;
            numBottomTrail.Value = backup_numBottomTrail;
            return true;
        }


        /// <summary>
        /// Values above 255 are clamped to 255, and negative values leave that control unchanged.
        /// For example, (300, -1, 45, 60) sets 255, keeps the top trail, then sets 45 and 60. When
        /// bProgramNow is true, all four controls are then sent to the board.
        /// </summary>
        public bool SetCCIQTimingValues(int TopLead, int TopTrail, int BottomLead, int BottomTrail, bool bProgramNow = true)
        {
            if (TopLead > 255)
                TopLead = 255;

            if (TopTrail > 255)
                TopTrail = 255;

            if (BottomLead > 255)
                BottomLead = 255;

            if (BottomTrail > 255)
                BottomTrail = 255;

            if (TopLead > -1)
                numTopLead.Value = TopLead;

            if (TopTrail > -1)
                numTopTrail.Value = TopTrail;

            if (BottomLead > -1)
                numBottomLead.Value = BottomLead;

            if (BottomTrail > -1)
                numBottomTrail.Value = BottomTrail;

            if (bProgramNow) // ProgramNow.
            {
                return ProgramSensorTimingIntoCCIQ();
            }

            return true;
        }

        /// <summary>
        /// Returns the controls' values, which reflect the last board read or user edit rather than
        /// a fresh query. It always returns true.
        /// </summary>
        public bool GetCCIQTimingValues(ref int TopLead, ref int TopTrail, ref int BottomLead, ref int BottomTrail)
        {
            // Read the Sensor Control values from the box.
            TopLead = (int)numTopLead.Value;
            TopTrail = (int)numTopTrail.Value;
            BottomLead = (int)numBottomLead.Value;
            BottomTrail = (int)numBottomTrail.Value;

            return true;
        }

        /// <summary>
        /// These match the designer's starting timing values. Only the controls change; the board
        /// is not written.
        /// </summary>
        public void ResetTimingValuesToDefaults()
        {
            // Set Sensor Control values to their defaults.
            numTopLead.Value = 30;
            numTopTrail.Value = 40;
            numBottomLead.Value = 50;
            numBottomTrail.Value = 60;
        }

        /// <summary>
        /// An empty Message means ready. Each detected problem is appended with a trailing space. A
        /// communication or format failure returns only that message.
        /// </summary>
        public bool IsCCIQReadyToCapture(ref string Message)
        {
            Message = "";
            if (!this.SendCommandToCCIQ(CCIQ_Command.GetStatus, CCIQ_SubCommand.CCIQHardwareStatus, 0))
            {
                Message = "Could not send hardware status request command to CCIQ subsystem.  Unable to communicate.";
                return false;
            }

            if (m_commandResponse[0] != 0x03)
            {
                Message = "CCIQ returned an incorrect response to the hardware status query.";
                return false;
            }

            if ((m_commandResponse[1] & 0x02) != 0x02)
            {
                Message = Message + "Top head is missing or installed improperly. ";
            }

            if ((m_commandResponse[1] & 0x01) != 0x01)
            {
                Message = Message + "Bottom read  head is missing or installed improperly. ";
            }

            if ((m_commandResponse[1] & 0x04) != 0x04)
            {
                Message = Message + "Lighting system power is off. ";
            }

            if ((m_commandResponse[2] & 0x01) == 0x01)
            {
                Message = Message + "Fan/Cooling system failure. ";
            }

            if (Message.Length > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Queries the board as soon as the form loads. If the port is closed, the user sees the
        /// communication-failure message.
        /// </summary>
        private void AuroraProgramCCIQ_Load(System.Object sender, System.EventArgs e)
        {
            RefreshCCIQInfo();
        }

        private void btnRefresh_Click(System.Object sender, System.EventArgs e)
        {
            RefreshCCIQInfo();
        }
    }

}
