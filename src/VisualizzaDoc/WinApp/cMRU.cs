namespace Braranex.VisualizzaDoc.WinApp
{
    /// <summary>
    /// Elenco dei file e dei percorsi usati di recente; il programma lo crea soltanto
    /// </summary>
    public class cMRU
    {
    }
}
