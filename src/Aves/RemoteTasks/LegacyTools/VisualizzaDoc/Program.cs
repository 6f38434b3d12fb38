/*
 * Takes a request file named on the command line, sends it to a target process over a WCF duplex
 * channel, and blocks until that process calls back. Main fills AppParameters from the arguments,
 * locates the process, gets a client from ClientHostFactoryService and calls
 * ExecuteOperationOnAvesAndWait, which has ParseInputFile build a show, mail or delete request
 * from the file's @ lines. The static resetEvent joins these steps: Main creates it before any
 * client exists, OnAvesHaveProcessedRequest sets it, and ExecuteOperationOnAvesAndWait waits on
 * it. With no usable process, client or endpoint, ExecOperationInCompatibilityMode forwards the
 * raw arguments to CompatibilityModeUtils.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ServiceModel;   // WCF
using System.IO;
using Braranex.SDK;

using Braranex.Aves.RemoteTasks.LegacyTools.DTOs.Requests;
using Braranex.Aves.RemoteTasks.LegacyTools.WCF.V1;
using Braranex.Aves.RemoteTasks.LegacyTools.WCF.V1.Contracts;
using Braranex.Aves.RemoteTasks.LegacyTools.Utils;

namespace Braranex.Aves.RemoteTasks.LegacyTools.VisualizzaDoc
{
    static class Program
    {
        /// <summary>
        /// Manual-reset event shared by Main, ExecuteOperationOnAvesAndWait and
        /// OnAvesHaveProcessedRequest. It stays null until Main reaches the WCF path, and both the
        /// wait and the callback registration come after it is created.
        /// </summary>
        static System.Threading.EventWaitHandle resetEvent = null;

        /// <summary>
        /// Kept in a static field so Main's finally block can dispose it, whichever later step
        /// fails.
        /// </summary>
        static ClientHostFactoryService wcfClientHostFactoryService = null;

        /// <summary>
        /// Marks the main thread as a single-threaded apartment, which Windows Forms expects for
        /// the dialogs shown here, TestForm included.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // SetCompatibleTextRenderingDefault only works before the first window is created, so
            // these two calls come before anything else.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Runs before the first use of BasicMyApp.Logs and BasicMyApp.ShowAlertMessage below.
            BasicMyApp.Initialize("Aves - Visualizzazione documenti");

            // Declared outside the try so the catch blocks can read ConsoleMode.
            AppParameters appParams = new AppParameters();

            try
            {
                #region Decodifica parametri

                // Records the assembly version and the raw command line, so the arguments are
                // logged even when later parsing fails.
                BasicMyApp.Logs.AppendInfo("VisualizzaDoc v.{0} avviato con la seguente linea di comando: {1}",
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                    Environment.CommandLine);

                // Arguments are read left to right and flags may come in any order; for a repeated
                // /PID the last valid number wins.
                foreach (string paramStr in args)
                {
                    string paramName = string.Empty;
                    string paramValue = string.Empty;

                    #region Decodifica del flag e del relativo valore

                    // Splits on the first '=' only: "/PID=12" gives the name "/PID" and the value
                    // "12", and an argument without '=' is taken whole as the name.
                    int eqPos = paramStr.IndexOf("=");

                    if (eqPos >= 0)
                    {
                        paramName = paramStr.Substring(0, eqPos).Trim();
                        // The value is not trimmed, but int.TryParse accepts surrounding spaces,
                        // so "/PID= 12" still yields 12.
                        paramValue = paramStr.Substring(eqPos + 1, paramStr.Length - eqPos - 1);
                    }
                    else
                    {
                        paramName = paramStr.Trim();
                        paramValue = string.Empty;
                    }

                    #endregion

                    // Names are upper-cased before matching, so "-c", "/c" and "/C" all set
                    // ConsoleMode; @LOCALE has no dash or slash form.
                    switch (paramName.ToUpper())
                    {
                        #region Flag generici

                        case "-PID":
                        case "/PID":
                            int intVal = 0;
                            // A value that is not an integer, such as "/PID=abc", leaves
                            // ParentProcessID untouched, and continue moves on to the next
                            // argument.
                            if (!int.TryParse(paramValue, out intVal))
                                continue;

                            appParams.ParentProcessID = intVal;

                            break;

                        case "-TEST":
                        case "/TEST":

                            appParams.TestMode = true;

                            break;

                        case "-C":
                        case "/C":

                            appParams.ConsoleMode = true;

                            break;

                        case "@LOCALE":
                            // ExecuteOperationOnAvesAndWait only logs this value; the request's
                            // terminal server flag comes from the @AVES line in the input file.
                            appParams.ExecOnTerminalClient = true;
                            break;

                        #endregion

                        default:

                            #region Test se corrisponde a percorso di input

                            // Se il parametro non corrisponde ad un flag realizzo qualche controllo
                            // utile per capire se la stringa potrebbe contenere il parametro contenente
                            // il percorso del file di parametri

                            if (appParams.InputFilePath.IsEmpty() &&
                                Utils.IsValidInputFilePath(paramStr))
                            {
                                // FullName resolves a relative argument against the current
                                // directory. Once a path is stored, the IsEmpty test skips any
                                // later candidate argument.
                                FileInfo file = new FileInfo(paramStr);
                                appParams.InputFilePath = file.FullName;
                            }

                            #endregion

                            break;
                    }

                }

                // Reached after all arguments have been read; with no accepted path, the dedicated
                // catch below shows the missing-file alert.
                if (appParams.InputFilePath.IsEmpty())
                    throw new LegacyToolInputFileNotFoundException();

                #endregion

                #region Interfaccia di interazione con Aves

                // Test mode replaces any /PID value with the process picked in TestForm.
                if (appParams.TestMode)
                {
                    TestForm testForm = new TestForm();
                    // Cancelling ends the process with exit code 0 through Environment.Exit, which
                    // skips the finally block below, so nothing is disposed on that path.
                    if (testForm.ShowDialog() == DialogResult.OK)
                        appParams.ParentProcessID = testForm.SelectedProcess.Id;
                    else
                        Environment.Exit(0);
                }

                // An explicit id, from /PID or the test dialog, is looked up directly; otherwise
                // the lookup starts from this process's own id.
                LegacyToolParentProcessInfo process = (appParams.ParentProcessID != null
                            ? appParams.ParentProcessID.Value.GetProcessInfo()
                            : System.Diagnostics.Process.GetCurrentProcess().Id.GetParentProcessInfoFromParentProcess());

                /* In questo caso il gestionale di riferimento non è in esecuzione oppure 
                    * non è stato possibile ricavare l'identificativo del processo genitore.
                    * E' possibile effettuare la richiesta in modalità compatibile */

                if (!process.ProcessIsAvailable)
                {
                    // The early return still passes through finally; a failed fallback throws to
                    // the general catch.
                    ExecOperationInCompatibilityModeOrThrow();

                    return;
                }

                // Created unsignaled and before the client, because the callback wired just below
                // sets it. Manual reset keeps it signaled, so a completion that arrives before
                // WaitOne still releases the wait.
                resetEvent = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset);

                // The callback object receives OnAvesHaveProcessedRequest as its handler and is
                // wrapped in an InstanceContext, through which the duplex client receives calls
                // from the service.
                InstanceContext context = new InstanceContext(
                    new LegacyToolsServiceCallback(OnAvesHaveProcessedRequest));

                wcfClientHostFactoryService = new ClientHostFactoryService();

                // The client is created for the located process; a null result means the channel
                // could not be set up.
                var client = wcfClientHostFactoryService.CreateLegacyToolsClient(context, process);

                /* In questo caso non è stato possibile inizializzare la connessione WCF 
                 * ma l'operazione può essere comunque effettuata in modalità compatibile */

                if (client == null)
                {
                    ExecOperationInCompatibilityModeOrThrow();

                    return;
                }

                // True only when the located process reports the Abal type; the value is copied
                // into the request's RequestComesFromAbal.
                bool request_comes_from_abal = (process.ProcessType == LegacyToolParentProcessInfo.ProcessTypes.Abal);

                // Returns only after the callback sets resetEvent or after a compatibility-mode
                // fallback; otherwise it throws.
                ExecuteOperationOnAvesAndWait(client, request_comes_from_abal, appParams);


                #endregion
            }
            catch (LegacyToolInputFileNotFoundException inputFileEx)
            {
                // This alert is shown even in console mode, unlike the one in the general handler
                // below.
                BasicMyApp.Logs.AppendError(inputFileEx);
                BasicMyApp.ShowAlertMessage("Il file di input specificato non esiste");
            }
            catch (Exception ex)
            {
                // Catches everything else, including failed fallbacks and errors rethrown by
                // ExecuteOperationOnAvesAndWait, which have already been logged once there.
                BasicMyApp.Logs.AppendError(ex);
                if (!appParams.ConsoleMode)
                    BasicMyApp.ShowAlertMessage("Impossibile procedere all'archiviazione a causa di un errore imprevisto. Operazione annullata");
            }
            finally
            {
                // Runs on every exit from the try except Environment.Exit; setting the field to
                // null leaves no reference to the disposed instance.
                if (wcfClientHostFactoryService != null)
                {
                    wcfClientHostFactoryService.Dispose();
                    wcfClientHostFactoryService = null;
                }

                // BasicMyApp is disposed last, after the WCF host.
                BasicMyApp.Dispose();
            }
        }

        #region Metodi statici

        /// <summary>
        /// Esegue l'operazione in modalità compatibile tramite il vecchio sistema
        /// delle 4 righe @, lungo il cammino noto dell'eseguibile di Aves
        /// <para />Questa modalità viene utilizzata nel caso in cui non sia possibile identificare il processo
        /// gestionale di Aves da interfacciare oppure non sia stato possibile stabilire una connessione
        /// WCF valida verso lo stesso
        /// </summary>
        public static bool ExecOperationInCompatibilityMode()
        {
            // Every failure, from reading the arguments to starting the other program, ends in the
            // catch and is returned as false.
            try
            {
                BasicMyApp.Logs.AppendDebug("Esecuzione in modalità compatibile avviata...");

                List<string> args = new List<string>();

                // Element 0 of GetCommandLineArgs is the program itself, so copying from index 1
                // keeps only the user arguments: for "VisualizzaDoc.exe /PID=12 req.ave" the list
                // is "/PID=12" and "req.ave".
                string[] execArgs = Environment.GetCommandLineArgs();
                if (execArgs != null && execArgs.Length > 1)
                {
                    for (int i = 1; i < execArgs.Length; i++)
                    {
                        args.Add(execArgs[i]);
                    }
                }

                // The arguments are passed exactly as typed, not as the parsed AppParameters,
                // together with BasicMyApp.AvesProgDirectoryPath.
                CompatibilityModeUtils.ExecVisualizzaDoc(BasicMyApp.AvesProgDirectoryPath, args.ToArray());

                return true;
            }
            catch (Exception ex)
            {
                BasicMyApp.Logs.AppendError("Esecuzione dell'operazione in modalità compatibile fallita", ex);
            }

            return false;
        }

        /// <summary>
        /// Esegue l'operazione in modalità compatibile; un fallimento arriva a Main, che lo segnala
        /// </summary>
        private static void ExecOperationInCompatibilityModeOrThrow()
        {
            // Turning false into an exception lets Main's general catch log it and show the alert.
            if (!ExecOperationInCompatibilityMode())
                throw new Exception("Esecuzione dell'operazione in modalità compatibile fallita");
        }

        /// <summary>
        /// Invia ad AVES, tramite il client WCF fornito, la richiesta descritta nel file di input
        /// e resta in attesa della notifica di completamento
        /// <para />Se l'endpoint non è disponibile l'operazione viene eseguita in modalità compatibile
        /// </summary>
        public static void ExecuteOperationOnAvesAndWait(ILegacyToolsService client,
            bool RequestComesFromAbal, AppParameters appParams)
        {
            // The parameter summary is collected first and written once: either after the request
            // is sent, or just before a non-endpoint error is rethrown.
            System.Text.StringBuilder log = new System.Text.StringBuilder();

            try
            {
                #region Log

                log.AppendLine("Esecuzione in modalità Aves avviata con i seguenti parametri:");
                log.AppendFormat("ConsoleMode: {0}", appParams.ConsoleMode.ToString()).AppendLine();
                log.AppendFormat("ExecOnTerminalClient: {0}", appParams.ExecOnTerminalClient.ToString()).AppendLine();
                log.AppendFormat("InputFilePath: {0}", appParams.InputFilePath.NotNull("").ToString()).AppendLine();
                // A null ParentProcessID prints nothing after the label.
                log.AppendFormat("ParentProcessID: {0}", appParams.ParentProcessID.ToString()).AppendLine();
                log.AppendFormat("RequestComesFromAbal: {0}", RequestComesFromAbal.ToString());

                #endregion

                // Read and parse errors from ParseInputFile land in the general catch below and
                // are rethrown.
                IRequestDTO filePars = ParseInputFile(appParams.InputFilePath);

                if (filePars == null)
                    throw new Exception("Input file content is invalid");

                #region Completamento proprità standard

                /* Non si ritiene utile tenere RequestComesFromAbal sull'input file. 
                 * Essendo una modalità di esecuzione in background lo valorizzo direttamente tramite
                 * il dato proveniente dalla ServicePipe */

                filePars.RequestComesFromAbal = RequestComesFromAbal;

                #endregion

                // ParseInputFile returns only these three types, so exactly one of these calls is
                // made.
                if (filePars is ShowArchiveRequestDTO)
                {
                    client.ShowArchive((ShowArchiveRequestDTO)filePars);
                }
                else if (filePars is SendArchiveViaEmailRequestDTO)
                {
                    client.SendArchiveViaMail((SendArchiveViaEmailRequestDTO)filePars);
                }
                else if (filePars is DeleteArchiveRequestDTO)
                {
                    client.DeleteArchive((DeleteArchiveRequestDTO)filePars);
                }

                // The summary is logged before blocking, so the parameters are on record even if
                // the wait is long. WaitOne has no timeout and returns only once
                // OnAvesHaveProcessedRequest sets resetEvent.
                BasicMyApp.Logs.AppendDebug(log.ToString());

                // Attesa del messaggio di chiusura tramite WCF
                resetEvent.WaitOne();
            }
            catch (System.ServiceModel.EndpointNotFoundException)
            {
                // A service call that finds no listening endpoint is redirected to compatibility
                // mode; the summary collected above is not logged on this path.
                BasicMyApp.Logs.AppendAlert("Endpoint non disponibile. Operazione ridirezionata al vecchio programma");
                // If the fallback fails, its exception leaves this catch and reaches Main.
                ExecOperationInCompatibilityModeOrThrow();
            }
            catch (Exception ex)
            {
                BasicMyApp.Logs.AppendDebug(log.ToString());

                BasicMyApp.Logs.AppendError(ex);
                // Main's general catch logs the same exception again before showing its alert.
                throw ex;
            }
        }

        private static IRequestDTO ParseInputFile(string filePath)
        {
            try
            {
                #region Decodifica parametri da input file

                /* 
            @PERC PERCORSO ARCH.
            @OGGE OGGETTO 
            @AVES ( LOCALE / LOCALENC )
            @MAIL <destinatario> 
            @CANC <documento dell'archivio da cancellare>
            @NOMD <nome del documento> o @NOME <nome del documento>
            @DATA <sottocartella dell'archivio> 
            @VERS <Versione di Aves>
             */

                bool _SHOW = false;
                // Text fields start as empty strings, so a DTO built from a file that lacks a key
                // gets empty text rather than null.
                string _BaseArchiviationPath = "";
                string _ArchiveName = "";
                string _SubFolder = "";
                bool _MAIL = false;
                bool _DELETE = false;
                string _Mitt = "";
                string _Ogg = "";
                string _AvesVersion = "";

                System.Text.StringBuilder line = new System.Text.StringBuilder();
                // ReadAllLines throws for a missing or unreadable file, and that exception ends in
                // the catch at the bottom.
                foreach (string fi in System.IO.File.ReadAllLines(filePath))
                {
                    bool parsed = false;

                    // Only lines whose first character is '@' are flags; " @PERC=x", with a
                    // leading space, is handled as ordinary text.
                    if (fi.StartsWith("@"))
                    {
                        #region Decodifica del flag e del relativo valore

                        // Splitting on the first '=' keeps any later ones in the value:
                        // "@PERC=a=b" gives "@PERC" and "a=b". Unlike on the command line, both
                        // parts are trimmed here.
                        int eqPos = fi.IndexOf("=");

                        string paramName;
                        string paramValue;

                        if (eqPos >= 0)
                        {
                            paramName = fi.Substring(0, eqPos).Trim();
                            paramValue = fi.Substring(eqPos + 1, fi.Length - eqPos - 1).Trim();
                        }
                        else
                        {
                            paramName = fi.Trim();
                            paramValue = string.Empty;
                        }

                        parsed = true;

                        #endregion

                        // Keys match case-insensitively, so "@nome" and "@NOME" are the same key.
                        switch (paramName.ToUpper())
                        {
                            // @PERD, @EXPO and @SHOW are accepted and ignored, so they never
                            // change the built request.
                            case "@PERD": //Percorso NAS

                                break;

                            case "@EXPO": // Percorso NAS compatibilità Arsenale

                                break;

                            case "@SHOW":

                                break;

                            case "@NQRY":
                                // Parametro presente in vecchi client
                                // il relativo valore doveva essere attribuito ad una proprietà
                                // non ben precisata di VisualizzaDoc.
                                // Nella nuova versione si è deciso di ignorare il parametro per evitare
                                // errori.
                                break;

                            // The last @AVES line decides ExecOnTerminalServerClient: "locale" or
                            // "LOCALENC" give true, and any other value gives false.
                            case "@AVES":

                                // @AVES ( LOCALE / LOCALENC )
                                if (paramValue.ToUpper() == "LOCALE" || paramValue.ToUpper() == "LOCALENC")
                                {
                                    // CASO IN CUI AVES SIA ESEGUITO IN TERMINALSERVER
                                    _SHOW = true;
                                }
                                else
                                {
                                    _SHOW = false;
                                }

                                break;

                            // @NOME, @NOMD and @CANC all write the archive name, so the last of
                            // them in the file wins: "@NOME=a" followed by "@CANC=b" gives a
                            // delete request for b.
                            case "@NOME":
                            case "@NOMD":

                                _ArchiveName = paramValue;

                                break;

                            case "@PERC": // Percorso di archiviazione

                                _BaseArchiviationPath = paramValue;

                                break;

                            case "@DATA": // Sottocartella

                                _SubFolder = paramValue;

                                break;

                            case "@CANC":

                                _ArchiveName = paramValue;
                                _DELETE = true;

                                break;

                            // The value becomes the only recipient. An empty value still selects
                            // the mail request, which then has an empty recipient list.
                            case "@MAIL":

                                _Mitt = paramValue;
                                _MAIL = true;

                                break;

                            // Only the mail request carries this subject.
                            case "@OGGE":

                                _Ogg = paramValue;

                                break;

                            case "@VERS":

                                _AvesVersion = paramValue;

                                break;

                            // Unknown @ keys are skipped without an error.
                            default:

                                parsed = false;

                                break;
                        }
                    }
                    else
                    {
                        if (parsed)
                        {
                            /* E' stato parsato un flag. La riga corrente è elaborata come dato
                             * riferibile al parametro appena parsato e quindi ignorato */

                            line = new System.Text.StringBuilder();
                        }

                        line.AppendLine(fi);

                        parsed = false;
                    }
                }

                #endregion

                #region Selezione e compilazione DTO richiesta

                // Mail takes precedence over delete, and delete over show: a file with both @MAIL
                // and @CANC yields a mail request.
                IRequestDTO result = null;

                if (_MAIL)
                {
                    SendArchiveViaEmailRequestDTO objRequest = new SendArchiveViaEmailRequestDTO();
                    objRequest.AvesVersion = _AvesVersion;
                    objRequest.ExecOnTerminalServerClient = _SHOW;
                    objRequest.ArchiveName = _ArchiveName;
                    objRequest.BaseArchiviationPath = _BaseArchiviationPath;
                    objRequest.SubFolderName = _SubFolder;

                    // The recipient list is always created, so the mail request never carries a
                    // null list.
                    objRequest.Recipients = new List<string>();

                    if (!_Mitt.IsEmpty())
                        objRequest.Recipients.Add(_Mitt);

                    objRequest.Subject = _Ogg;

                    result = objRequest;
                }
                else if (_DELETE)
                {
                    DeleteArchiveRequestDTO objRequest = new DeleteArchiveRequestDTO();
                    objRequest.AvesVersion = _AvesVersion;
                    objRequest.ExecOnTerminalServerClient = _SHOW;
                    objRequest.ArchiveName = _ArchiveName;
                    objRequest.BaseArchiviationPath = _BaseArchiviationPath;
                    objRequest.SubFolderName = _SubFolder;

                    result = objRequest;
                }
                else
                {
                    // Show is the fallback, so a file with no recognized keys still yields a show
                    // request with empty fields.
                    ShowArchiveRequestDTO objRequest = new ShowArchiveRequestDTO();
                    objRequest.AvesVersion = _AvesVersion;
                    objRequest.ExecOnTerminalServerClient = _SHOW;
                    objRequest.ArchiveName = _ArchiveName;
                    objRequest.BaseArchiviationPath = _BaseArchiviationPath;
                    objRequest.SubFolderName = _SubFolder;

                    result = objRequest;
                }

                #endregion

                return result;
            }
            catch (Exception ex)
            {
                // The caller logs the same exception again.
                BasicMyApp.Logs.AppendError(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Maps text to a bool case-insensitively: "si", "yes", "1", "y" and "s" give true, "no",
        /// "0" and "n" give false, and empty text or anything else, such as "maybe", returns
        /// defaultValue.
        /// </summary>
        private static bool parseInputFileBoolValue(string value, bool defaultValue)
        {
            if (value.IsEmpty())
                return defaultValue;

            switch (value.ToUpper())
            {
                case "SI":
                case "YES":
                case "1":
                case "Y":
                case "S":

                    return true;

                case "NO":
                case "0":
                case "N":

                    return false;

                default:

                    return defaultValue;
            }



        }


        /// <summary>
        /// Ignores sender and args and only sets resetEvent, which releases the WaitOne in
        /// ExecuteOperationOnAvesAndWait. Because the event is manual-reset, it stays set.
        /// </summary>
        public static void OnAvesHaveProcessedRequest(object sender,
            LegacyToolsServiceCallback.OnAvesHaveProcessedRequestArgs args)
        {
            resetEvent.Set();
        }

        #endregion
    }
}
