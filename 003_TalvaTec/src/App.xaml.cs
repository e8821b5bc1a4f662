using System.Windows;

namespace TalvaTec
{
  public partial class App : Application
  {
    // the command line (-f file, -i, -8, -9, -s passcode, -p port, -sp speed), read by MainWindow
    public static string[] Parameters
    {
      get;
      private set;
    }

    private void Application_Startup(object sender, StartupEventArgs e)
    {
      Parameters = e.Args;

      MainWindow window = new MainWindow();

      // the ROM setup at the start restarts the program and shuts this one down
      if (!window.Restarting)
      {
        window.Show();
      }
    }
  }
}
