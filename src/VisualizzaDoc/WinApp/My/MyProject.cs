using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.Devices;

namespace Braranex.VisualizzaDoc.WinApp.My
{
    /// <summary>
    /// Gli oggetti "My" di Visual Basic usati dal programma
    /// </summary>
    internal static class MyProject
    {
        internal static readonly ApplicationBase Application = new ApplicationBase();

        internal static readonly Computer Computer = new Computer();
    }
}
