/*
 * Builds the shell page from its matching XAML markup through InitializeComponent.
 */
namespace OBRINOR
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }
    }
}
