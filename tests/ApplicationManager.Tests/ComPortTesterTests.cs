/*
 * Tests the COM port tester view model end to end against a socat pseudo-terminal pair. One test
 * checks the exact frame that arrives at the far end for "AB" and "C". The other checks that a
 * port path that does not exist returns the button to its idle text and writes nothing. Each test
 * builds a fresh view model with its own log and services, while WithPtyPair owns socat's lifetime
 * and the temporary folder.
 */
using ApplicationManager.MVVM.ViewModel;
using ApplicationManager.Services;
using Integrate.SharedFunctions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace ApplicationManager.Tests
{
    /// <summary>
    /// J14: socat's pty pair stands in for the serial display; A is the port, B shows what arrived.
    /// Mono needs stubs/serial/modemlines.so in LD_PRELOAD to open a pty as a serial port.
    /// </summary>
    public class ComPortTesterTests
    {
        // "AB" / "C": header, 41 'A' 41 'C', 41 'B' 41 20 (padding), trailer.
        private static readonly byte[] ExpectedFrame =
        {
            0xFF, 0x80, 0x7F, 0x01, 0x00, 0x01,
            0xFF, 0x01, 0xFE, 0x1E, 0x01, 0x02, 0x3B, 0x00, 0x00,
            0x41, 0x41, 0x41, 0x43,
            0x41, 0x42, 0x41, 0x20,
            0x02, 0x18, 0x00, 0x00, 0xDF,
            0xFF, 0xF4, 0x0B
        };

        /// <summary>
        /// Every call gives a new view model with its own log, message service and token service,
        /// so no state carries over between tests.
        /// </summary>
        private static ComPortTesterViewModel NewViewModel()
        {
            var log = TestSupport.NewLog();
            return new ComPortTesterViewModel(new MessageService(new CancellationTokenService()), log, new ComPortMessagingService(log));
        }

        // Starts socat, runs the test with the path of A and B opened for reading, then ends socat.
        private static void WithPtyPair(Action<string, FileStream> test)
        {
            // A GUID-named folder keeps the pty links of separate runs apart.
            var folder = Path.Combine(Path.GetTempPath(), "j14-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string a = Path.Combine(folder, "A"), b = Path.Combine(folder, "B");
            // The two -d flags make socat log to stderr; raw,echo=0 passes bytes through unchanged
            // without echoing them back; link= puts symlinks to the two ptys at A and B.
            var socat = Process.Start(new ProcessStartInfo("socat",
                $"-d -d pty,raw,echo=0,link={a} pty,raw,echo=0,link={b}") { UseShellExecute = false, RedirectStandardError = true });
            try
            {
                // Reading stderr asynchronously keeps the redirected pipe drained, so socat does
                // not block while writing its log.
                socat.BeginErrorReadLine();
                // The links exist only once socat has set up both ptys; the wait gives up after
                // 5000 ms.
                Assert.True(TestSupport.WaitUntil(() => File.Exists(a) && File.Exists(b), 5000), "socat did not create the pty links");
                // B is opened before the test body runs, so the reader is already in place when
                // the view model writes to A.
                using (var port = new FileStream(b, FileMode.Open, FileAccess.Read)) test(a, port);
            }
            finally
            {
                // socat is ended and waited for before the folder holding its links is deleted.
                if (!socat.HasExited) socat.Kill();
                socat.WaitForExit();
                Directory.Delete(folder, true);
            }
        }

        // Reads B until count bytes arrive or the timeout passes.
        private static byte[] ReadFrom(FileStream port, int count, int timeoutMilliseconds)
        {
            var received = new List<byte>();
            var reader = Task.Run(() =>
            {
                var buffer = new byte[256];
                int n;
                // Read blocks, so the loop itself never times out; it stops only at count bytes or
                // when Read returns 0.
                while (received.Count < count && (n = port.Read(buffer, 0, buffer.Length)) > 0)
                    lock (received) received.AddRange(new ArraySegment<byte>(buffer, 0, n));
            });
            // Wait returns on timeout without stopping the task, which may still be blocked in
            // Read; the lock keeps its appends from overlapping the copy below.
            reader.Wait(timeoutMilliseconds);
            lock (received) return received.ToArray();
        }


        [Fact]
        public void J14_SendMessage_WritesTheFrameToThePort()
        {
            // Checked first, so a run without the preload library fails with the command to use.
            Assert.True((Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "").Contains("modemlines.so"),
                "LD_PRELOAD must name stubs/serial/modemlines.so: run `dotnet build && dotnet test --no-build -e LD_PRELOAD=$PWD/stubs/serial/modemlines.so`");

            WithPtyPair((a, port) =>
            {
                var viewModel = NewViewModel();
                viewModel.Line1 = "AB";
                viewModel.Line2 = "C";
                // The pty link A is used as the port name.
                viewModel.ComPort = a;
                Assert.True(viewModel.CanSendMessage);

                viewModel.SendMessageCommand.Execute(null);

                // The frame is compared byte for byte; if fewer bytes arrive within 5000 ms, the
                // shorter array fails the comparison.
                Assert.Equal(ExpectedFrame, ReadFrom(port, ExpectedFrame.Length, 5000));
            });
        }

        [Fact]
        public void J14_MissingPort_RestoresTheButtonAndWritesNothing()
        {
            WithPtyPair((a, port) =>
            {
                var viewModel = NewViewModel();
                var texts = new List<string>();
                // The handler is subscribed before the send so it records every button text
                // change; the lock is there because changes may arrive on another thread.
                viewModel.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(viewModel.SendMessageButtonText))
                        lock (texts) texts.Add(viewModel.SendMessageButtonText);
                };
                viewModel.Line1 = "AB";
                viewModel.Line2 = "C";
                // The path sits under a folder that does not exist, so opening it must fail.
                viewModel.ComPort = Path.Combine(Path.GetDirectoryName(a), "missing", "port");
                Assert.True(viewModel.CanSendMessage);

                viewModel.SendMessageCommand.Execute(null);

                // Exactly two changes, the busy text and then the idle text, show that the failed
                // send has finished.
                Assert.True(TestSupport.WaitUntil(() => { lock (texts) return texts.Count == 2; }, 5000), "the send did not finish");
                Assert.Equal(new[] { "Sending Message...", "Send Message" }, texts);
                Assert.True(viewModel.CanSendMessage);
                // With count 1 and one second to wait, an empty result means nothing reached B.
                Assert.Empty(ReadFrom(port, 1, 1000));
            });
        }
    }
}
