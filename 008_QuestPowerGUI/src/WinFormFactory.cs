/*
 * Builds the Windows Forms pieces for the host: a splash form, a main form initialized with the
 * settings, and an application object that wraps the main host. The static constructor sets
 * process-wide Windows Forms defaults before this factory creates any form.
 */
using System.Windows.Forms;
using Quest.PowerGUI.Scripting;
using Quest.PowerGUI.UI.WinForm;

namespace Quest.PowerGUI {
    public class WinFormFactory : HostFactory {
        static WinFormFactory() {
            // ThrowException lets unhandled UI-thread exceptions propagate instead of being caught
            // by the Windows Forms handler.
            System.Windows.Forms.Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            System.Windows.Forms.Application.EnableVisualStyles();
        }

        public WinFormFactory(SettingsManager settings)
            : base(settings) {
        }

        public override IViewPart CreateSplashScreen() {
            return new SplashForm();
        }

        protected override IViewPart CreateMainHost() {
            using(Settings.Logger.LogScope()) {
                MainForm retVal=new MainForm();
                ((IHostPart)retVal).Initialize(Settings);
                return retVal;
            }
        }

        protected override Scripting.Application CreateApplication() {
            using(Settings.Logger.LogScope()) {
                return new WinFormApplication(MainHost);
            }
        }
    }
}
