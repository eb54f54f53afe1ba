/*
 * Starts the app by loading its XAML resources, then opens one window whose root page is the
 * shell.
 */
namespace OBRINOR
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }

        protected override Window CreateWindow(IActivationState activationState)
        {
            return new Window(new AppShell());
        }
    }
}
