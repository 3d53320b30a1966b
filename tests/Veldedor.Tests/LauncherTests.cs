/*
 * Drives ScreenLauncherViewModel through its start-up cases, with the in-process services or with
 * none. Each test writes ConnectionTestUrl, and AuthenticationKey where it is needed, into
 * ConfigurationManager.AppSettings, launches, and polls the view model's labels and loading flag.
 * It then presses the validate or cancel command and watches OnUpdateEnded complete a
 * TaskCompletionSource. InformationState changes are recorded through PropertyChanged to check
 * their order.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Resources;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Commands;
using Services;
using Veldedor.Core.Helpers;
using Veldedor.Core.ViewModel;
using Veldedor.Data.Repositories;
using Xunit;

namespace Veldedor.Tests
{
    /// <summary>
    /// The launcher view model as App drives it: OnUpdateEnded and CloseCommand set after construction, then Init.
    /// </summary>
    public class LauncherTests : IDisposable
    {
        private const string Key = "cle-de-test";
        private readonly string _folder = Directory.CreateTempSubdirectory("veldedor-launcher-").FullName;
        private ServiceHost _host;

        /// <summary>
        /// Looks the text up in the view model's resource table. The assertion makes a missing or
        /// empty resource fail here, rather than letting a null label match it.
        /// </summary>
        private static string Text(string name)
        {
            var text = new ResourceManager("Veldedor.Core.Properties.Resources", typeof(ScreenLauncherViewModel).Assembly).GetString(name);
            Assert.False(string.IsNullOrEmpty(text));
            return text;
        }

        /// <summary>
        /// The ended source is completed through TrySetResult, which does nothing when it is
        /// already complete, so a second end does not throw. CloseCommand gets an empty action.
        /// </summary>
        private static ScreenLauncherViewModel Launch(TaskCompletionSource ended)
        {
            var viewModel = new ScreenLauncherViewModel("1.0.57.0");
            viewModel.OnUpdateEnded = new DelegateCommand(() => ended.TrySetResult());
            viewModel.CloseCommand = new DelegateCommand(() => { });
            viewModel.Init();
            return viewModel;
        }

        /// <summary>Under qemu the check and the install each take more than a minute (80 and 100 s here, more on CI): waits are ten minutes.</summary>
        private static readonly TimeSpan Wait = TimeSpan.FromMinutes(10);

        [Fact]
        public async Task Connected_with_updates_offers_them_and_validate_installs_then_nothing_new_ends_by_itself()
        {
            // AppSettings is process-wide, so each test writes the values it relies on before
            // Launch.
            _host = TestServices.StartWithDatabase(_folder, Key);
            ConfigurationManager.AppSettings["ConnectionTestUrl"] = _host.BaseUrl;
            ConfigurationManager.AppSettings["AuthenticationKey"] = Key;

            var ended = new TaskCompletionSource();
            var viewModel = Launch(ended);
            // Polls every 100 ms, at most 600000 / 100 = 6000 times, until ValidateLabel is set.
            // If it times out, the assertions below fail.
            for (var i = 0; i < Wait.TotalMilliseconds / 100 && viewModel.ValidateLabel == null; i++) await Task.Delay(100, TestContext.Current.CancellationToken);
            Assert.True(viewModel.HasUpdates);
            Assert.False(viewModel.IsLoading);
            Assert.Equal(Text("AvalaibleUpdates"), viewModel.InformationState);
            Assert.Equal(Text("ValidateLabelLauncher"), viewModel.ValidateLabel);
            Assert.Equal(Text("SkipLabelLauncher"), viewModel.SkipLabel);
            Assert.False(ended.Task.IsCompleted);

            await Task.Delay(1000, TestContext.Current.CancellationToken); // a touch comes after Init has ended
            viewModel.ValidateUpdateCommand.Execute(null);
            // Execute returns with the download state already shown. The install goes on and ends
            // through OnUpdateEnded.
            Assert.Equal(Text("DownloadingUpdates"), viewModel.InformationState);
            await ended.Task.WaitAsync(Wait, TestContext.Current.CancellationToken);
            Assert.False(viewModel.IsLoading);
            Assert.Equal(3, new ProjectZoneRepositories().GetAllProjects().Count);

            // A second launcher on the installed data finds nothing new and must complete
            // OnUpdateEnded with no command pressed.
            var nothingNew = new TaskCompletionSource();
            Launch(nothingNew);
            await nothingNew.Task.WaitAsync(Wait, TestContext.Current.CancellationToken);
        }

        /// <summary>
        /// First start, the database has no tables yet: the check throws, at Init and again in the install that
        /// Install starts. Each time the server error shows with its choices, loading stops, and Continue ends.
        /// </summary>
        [Fact]
        public async Task A_check_that_throws_at_init_or_install_shows_the_server_error_and_continue_ends()
        {
            _host = TestServices.StartWithDatabase(_folder, Key);
            ConfigurationManager.AppSettings["ConnectionTestUrl"] = _host.BaseUrl;
            ConfigurationManager.AppSettings["AuthenticationKey"] = Key;
            // Repoints DataDirectory, after the host has started, at an empty subfolder of this
            // test's folder, which the launcher then uses.
            AppDomain.CurrentDomain.SetData("DataDirectory", Directory.CreateDirectory(Path.Combine(_folder, "premier")).FullName);

            var ended = new TaskCompletionSource();
            var viewModel = Launch(ended);
            for (var i = 0; i < Wait.TotalMilliseconds / 100 && viewModel.ValidateLabel == null; i++) await Task.Delay(100, TestContext.Current.CancellationToken);
            await Task.Delay(1000, TestContext.Current.CancellationToken); // what Init does after the check
            Assert.Equal(Text("ServerError"), viewModel.InformationState);
            Assert.Equal(Text("ContinueLabelLauncher"), viewModel.SkipLabel);
            Assert.False(viewModel.IsLoading);
            Assert.False(ended.Task.IsCompleted);

            var states = new List<string>();
            // The handler is attached after the first error is shown, so only the states of the
            // install are recorded.
            viewModel.PropertyChanged += (s, e) => { if (e.PropertyName == "InformationState") states.Add(viewModel.InformationState); };
            viewModel.ValidateUpdateCommand.Execute(null);
            // If Execute came back with loading already off, the loop ends at once and the states
            // assertion decides.
            for (var i = 0; i < Wait.TotalMilliseconds / 100 && viewModel.IsLoading; i++) await Task.Delay(100, TestContext.Current.CancellationToken);
            Assert.False(viewModel.IsLoading);
            // There are exactly two changes, in this order: the download starts, then the check
            // inside it fails again.
            Assert.Equal(new[] { Text("DownloadingUpdates"), Text("ServerError") }, states);
            Assert.False(ended.Task.IsCompleted);

            viewModel.CancelUpdateCommand.Execute(null);
            // The cancel command ends the launcher before Execute returns, so there is nothing to
            // wait for.
            Assert.True(ended.Task.IsCompleted);
        }

        [Fact]
        public void No_connection_offers_retry_which_checks_again_and_skip_ends()
        {
            // No host is started in this test, so nothing from this class answers at that port.
            ConfigurationManager.AppSettings["ConnectionTestUrl"] = "http://127.0.0.1:" + TestServices.FreePort() + "/";
            var ended = new TaskCompletionSource();
            var viewModel = Launch(ended);
            Assert.Equal(Text("NetworkError"), viewModel.InformationState);
            Assert.Equal(Text("RetryLabelLauncher"), viewModel.ValidateLabel);
            Assert.Equal(Text("ContinueLabelLauncher"), viewModel.SkipLabel);
            Assert.True(viewModel.HasUpdates);
            Assert.False(viewModel.IsLoading);

            var states = new List<string>();
            viewModel.PropertyChanged += (s, e) => { if (e.PropertyName == "InformationState") states.Add(viewModel.InformationState); };
            // Retry checks again before Execute returns, so both states are already recorded.
            viewModel.ValidateUpdateCommand.Execute(null);
            Assert.Equal(new[] { Text("CheckUpdate"), Text("NetworkError") }, states);
            Assert.False(ended.Task.IsCompleted);

            viewModel.CancelUpdateCommand.Execute(null);
            Assert.True(ended.Task.IsCompleted);
        }

        [Fact]
        public void HtmlToXamlConverter_turns_the_service_html_into_flow_document_blocks()
        {
            // As a worked example, h2 becomes a bold paragraph of size 24 and the class of p is
            // dropped. The b, em and br tags become Bold, Italic and LineBreak, and &amp; stays
            // escaped. The ul and li tags become a List and a ListItem holding a Paragraph. The
            // loose text and each p get a Paragraph of their own, and the html comment disappears.
            // The braces of {x} are escaped with a leading {}, as XAML requires.
            Assert.Equal("<FlowDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">"
                + "<Paragraph FontWeight=\"Bold\" FontSize=\"24\"><Run Text=\"Titre\" /></Paragraph>"
                + "<Paragraph><Run Text=\"Un \" /><Bold><Run Text=\"texte\" /></Bold><Run Text=\" &amp; \" /><Italic><Run Text=\"autre\" /></Italic><LineBreak /><Run Text=\"suite\" /></Paragraph>"
                + "<List><ListItem><Paragraph><Run Text=\"un\" /></Paragraph></ListItem></List><Paragraph><Run Text=\"libre\" /></Paragraph><Paragraph><Run Text=\"{}{x} y\" /></Paragraph></FlowDocument>",
                HtmlToXamlConverter.ConvertHtmlToXaml("<h2>Titre</h2>\n<p class=\"x\">Un <b>texte</b> &amp; <em>autre</em><br/>suite</p><ul><li>un</li></ul>libre<!-- fin --><p>{x} y</p>", true));
        }

        public void Dispose()
        {
            _host?.Dispose();
            Directory.Delete(_folder, true);
        }
    }
}
