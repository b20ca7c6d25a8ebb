using System.Windows;

namespace CheckOut
{
    public partial class App : Application
    {
    }
}
