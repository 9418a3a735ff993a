/*
 * Writes a two-line text message to a serial device as raw bytes. PrepareMessage builds a
 * space-separated string of hex byte values from fixed header and trailer strings plus
 * per-character pairs. SendMessage parses that string into bytes, opens the port, writes the bytes
 * and closes the port, and it logs any failure and returns false.
 */
using Integrate.SharedFunctions;
using System;
using System.IO.Ports;
using System.Linq;
using System.Collections.Generic;

namespace ApplicationManager.Services
{
    class ComPortMessagingService
    {
        private string checksum { get; set; } = "FF 80 7F 1 0 1";
        private string boardInfo { get; set; } = "FF 1 FE 1E 1 2 3B 0 0";
        private string dim { get; set; } = "2 18 0 0 DF";
        private string terminate { get; set; } = "FF F4 B";
        private readonly Log _log;
        public ComPortMessagingService(Log log)
        {
            _log = log;
        }
        public bool SendMessage(string comPort, string line1, string line2,
            int baudRate = 9600, Parity parity = Parity.None, int dataBits = 8, StopBits stopBits = StopBits.One)
        {
            try
            {
                // Split() breaks on whitespace and each token is read as base 16, so "1" becomes
                // byte 0x01; a character that Uri.HexEscape rejects throws here and is caught
                // below.
                byte[] byteData = PrepareMessage(line1, line2).Split().Select(item => Convert.ToByte(item, 16)).ToArray();
                // The using block closes the port after the write whether or not it succeeds, and
                // the 500 ms write timeout surfaces as the TimeoutException caught below.
                using (SerialPort serialPort = new SerialPort($"{comPort}", baudRate, parity, dataBits, stopBits))
                {
                    serialPort.WriteTimeout = 500;
                    serialPort.ReadTimeout = 500;
                    serialPort.Open();

                    _log.DebugLogMessage(nameof(ComPortMessagingService) + " : " + nameof(SendMessage), $"Connected to com port => ComPort: {comPort}; BaudRate: {baudRate}; Parity: {parity}; DataBits: {dataBits}; StopBits: {stopBits}");
                    serialPort.Write(byteData, 0, byteData.Length);
                }

                return true;
            }
            catch (TimeoutException timeoutException)
            {
                _log.LogError(nameof(ComPortMessagingService) + " : " + nameof(SendMessage), $"Could not post message to serial port as request timed out. Exception: {timeoutException}");
            }
            catch (Exception exception)
            {
                _log.LogError(nameof(ComPortMessagingService) + " : " + nameof(SendMessage), $"Could not post message to serial port. Exception: {exception}");
            }
            return false;
        }
        private string PrepareMessage(string line1, string line2)
        {
            // Each line is cut to at most 30 characters, and the shorter line is padded with 20
            // (ASCII space) up to the longer line's length.
            if (line1.Length > 30)
            {
                line1 = line1.Substring(0, 30);
            }
            if (line2.Length > 30)
            {
                line2 = line2.Substring(0, 30);
            }
            var highEnd = line1.Length > line2.Length ? line1.Length : line2.Length;
            List<string> lineCollection = new List<string>();
            for (int i = 0; i < highEnd; i++)
            {
                // Each position emits four values: 41, line1's character code, 41, then line2's
                // character code. For example, "Hi" and "A" give 41 48 41 41 41 69 41 20.
                lineCollection.Add("41");
                lineCollection.Add(line1.Length > i ? Uri.HexEscape(line1[i]).Replace("%", "") : "20");
                lineCollection.Add("41");
                lineCollection.Add(line2.Length > i ? Uri.HexEscape(line2[i]).Replace("%", "") : "20");
            }
            return string.Join(" ", new string[] { checksum, boardInfo, string.Join(" ", lineCollection), dim, terminate });
        }
    }
}
