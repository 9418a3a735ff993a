using ApplicationManager.MVVM.ViewModel;
using ApplicationManager.Services;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace ApplicationManager.Tests
{
    public class TesterTests
    {
        /// <summary>
        /// Each harness gets its own log, cancellation service and request service, but reports to
        /// the MessageService it is given, so one banner collects the results of all three
        /// harnesses.
        /// </summary>
        private static EmisTestHarnessViewModel EmisHarness(MessageService messageService, string password)
        {
            var log = TestSupport.NewLog();
            return new EmisTestHarnessViewModel(new CancellationTokenService(), log, messageService, new EmisTestHarnessRequestService(log))
            {
                Ip = "emis.local",
                Db = "db",
                Username = "clinic",
                Password = password,
                SupplierId = "supplier"
            };
        }

        [Fact]
        public void EmisHarnessAuthenticatesOnlyAListedAccountWithAllFields()
        {
            // Set for the whole process before any harness is built; it lists the clinic account
            // with the password that the first harness uses.
            Environment.SetEnvironmentVariable("EM_PACC_ACCOUNTS", "other:pw;clinic:secret");
            var messageService = new MessageService(new CancellationTokenService());

            var harness = EmisHarness(messageService, "secret");
            harness.SubmitCommand.Execute(null);
            Assert.True(TestSupport.WaitUntil(() => messageService.Notification.Message == "Authenticated connection to Emis"));
            // After the request finishes, the button is enabled again with its "Authenticate"
            // text.
            Assert.True(TestSupport.WaitUntil(() => harness.EnableSubmit && harness.ButtonText == "Authenticate"));

            // The same account with another password must produce an error-type notification.
            EmisHarness(messageService, "wrong").SubmitCommand.Execute(null);
            Assert.True(TestSupport.WaitUntil(() => messageService.Notification.Type == MessageType.Error));

            var incomplete = EmisHarness(messageService, "secret");
            incomplete.SupplierId = "";
            incomplete.SubmitCommand.Execute(null);
            // Asserted with no wait, so the missing-field check runs synchronously inside Execute
            // and disables submit.
            Assert.Equal("Missing required fields", messageService.Notification.Message);
            Assert.False(incomplete.EnableSubmit);
        }

        [Fact]
        public void UdpTesterSendsBothLinesAndRefusesABadPort()
        {
            var messageService = new MessageService(new CancellationTokenService());
            var log = TestSupport.NewLog();
            // Port 0 binds the receiver to a free loopback port, which the tester is given as a
            // string.
            using (var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                var tester = new UdpTesterViewModel(messageService, log, new UdpMessagingService(log))
                {
                    LineOne = "Ticket 12",
                    LineTwo = "Room 3",
                    UdpPort = ((IPEndPoint)receiver.Client.LocalEndPoint).Port.ToString()
                };
                // A 5-second receive timeout makes Receive throw instead of blocking forever if
                // nothing is sent.
                receiver.Client.ReceiveTimeout = 5000;
                tester.SendMessageCommand.Execute(null);
                var sender = new IPEndPoint(IPAddress.Any, 0);
                // Both lines arrive in one ASCII datagram joined by CRLF: "Ticket 12" and "Room 3"
                // become "Ticket 12\r\nRoom 3".
                Assert.Equal("Ticket 12\r\nRoom 3", Encoding.ASCII.GetString(receiver.Receive(ref sender)));

                // A port that is not a number is refused synchronously, with a banner and no send.
                tester.UdpPort = "x";
                tester.SendMessageCommand.Execute(null);
                Assert.Equal("Port value invalid", messageService.Notification.Message);
            }
        }
    }
}
