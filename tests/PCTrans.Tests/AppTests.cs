using System.Runtime.CompilerServices;
using GeneralControls.ConfigurationControl;
using PCTrans.Base;
using Xunit;

namespace PCTrans.Tests
{
    /// <summary>
    /// PCTrans start-up: the program reads its own PCTrans.exe.config (MainWindow.Level1Startup, HelpSystem).
    /// </summary>
    public class AppTests
    {
        [Fact]
        public void NewInstallationStartsWithEmptyDataFolderAndReadsItsHelpPages()
        {
            // AppConfigControl opens the config of the assembly of the object handed in, as MainWindow hands in itself
            object inPCTrans = RuntimeHelpers.GetUninitializedObject(typeof(HelpSystem));
            // GetUninitializedObject skips HelpSystem's constructor. Only the type's assembly
            // counts here, because it decides which exe config AppConfigControl opens.
            AppConfigControl config = new AppConfigControl(inPCTrans);

            // A new installation has no data folder set yet, so the relative setting comes back
            // empty.
            Assert.Equal(string.Empty, config.GetRelativeSetting("DataSetDirectory"));

            HelpSystem help = new HelpSystem(config);
            Assert.Equal(config.GetRunningPath + "DocumentView.exe", help.HelpApp);
        }
    }
}
