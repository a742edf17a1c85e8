using System.Windows;

namespace MoviconActivationTool
{
    public partial class App : Application
    {
    }
}
