/*
 * Runs as a hidden form whose load step reads a file path from the command line. It then does one
 * of three things: opens the path with its shell association; hands a terminal-format file to a
 * background worker that rewrites it for the clipboard; or parses a parameter file, unlocks and
 * extracts a password-protected zip into a stamped temp folder, and then mails, exports, copies or
 * opens the extracted document. Results go back to the caller as reply tokens on the clipboard
 * and, in export mode, as response files. Start fills most fields in its parameter loop, and the
 * later helpers read them, so Start must run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Aves.Net.Tools.SDK.Core;
using Braranex.VisualizzaDoc.WinApp.My;

namespace Braranex.VisualizzaDoc.WinApp
{
	public partial class MainHiddenForm : Form
	{
		/// <summary>
		/// Minutes the polling timer waits for a client answer before giving up. The constructor
		/// sets it to 5.
		/// </summary>
		private int TERMINAL_DATA_GRABBING_CHECK_MINS_TIMEOUT;
		/// <summary>
		/// Reentrancy guard for the timer tick. While a check is running, a tick raised during
		/// DoEvents or a dialog does nothing.
		/// </summary>
		private bool terminalDataGrabbingCheckInProgress;
		/// <summary>
		/// Set by RunWorkerCompleted just before the timer starts. Every tick passes it to the
		/// clipboard check, which deletes the file on a positive answer.
		/// </summary>
		private string terminalDataInputFilePath;
		private DateTime terminalDataGrabbingCheckStartTime;
		private cMRU m_cExtractToMRU;
		//Used to persist the most recently used zip files
		private cMRU m_cZipMRU;
		private string m_sBaseKey;
		private string STR2;
		/// <summary>
		/// First taken from the command-line text after the file name. ExtractFileFromArchive later
		/// overwrites it with each derived password it tries.
		/// </summary>
		private string Password;
		/// <summary>
		/// Used as a bare prefix for the .ERR response path, and joined with a backslash for the
		/// .QRY path and the exported file.
		/// </summary>
		private string PercOUTPUT;            //Percorso output
		/// <summary>
		/// Besides selecting the export branch, this also silences the message helpers and enables
		/// writing .ERR response files.
		/// </summary>
		private bool FlagEXPO;            //Per esportazione in portale web booking
		private bool FlagExtractOnly; //Se settato, estrae i file senza visualizzarli
		/// <summary>
		/// Request number embedded in the response file names. A non-blank value also switches the
		/// app to console mode.
		/// </summary>
		private string Nqry;
		private string Mail;                     //Mail del destinatario
		private string PERCDEST;                 //Percorso destinazione
		private string NOMEFILE;                //File da visualizzare/decomprimere
		private string FILEOUT;                 //Nome file di output
		private bool LOCALE;
		private Version AVESVERSION;

		/// <summary>
		/// Passed to RunWorkerAsync and cast back from e.Argument in DoWork.
		/// </summary>
		public class TerminalWorker_StartInfo
		{
			public string InputFilePath;
		}

		public class TerminalWorker_ProgressInfo
		{
		}


		/// <summary>
		/// Carries the worker outcome from DoWork to RunWorkerCompleted through e.Result.
		/// </summary>
		public class TerminalWorker_CompletedInfo
		{
			public enum Results : int
			{
				SuccesfullyCompleted,
				/// <summary>Impossibile trasferire i dati</summary>
				Failed
			}
			private string _InputFilePath;
			public string InputFilePath {
				get { return _InputFilePath; }
				set { _InputFilePath = value; }
			}
			private Exception _RaisedException;
			public Exception RaisedException {
				get { return _RaisedException; }
				set { _RaisedException = value; }
			}
			private string _TerminalData;
			public string TerminalData {
				get { return _TerminalData; }
				set { _TerminalData = value; }
			}
			public Results Result {
				// Failed exactly when an exception was recorded. The path-and-data constructor
				// therefore always reports success.
				get { if ((_RaisedException != null)) {
						return Results.Failed;
					} else {
						return Results.SuccesfullyCompleted;
					} }
			}
			/// <summary>
			/// Leaves InputFilePath and TerminalData null. The failure report reads them through
			/// GetNotNull.
			/// </summary>
			public TerminalWorker_CompletedInfo(Exception RaisedException)
			{
				_RaisedException = RaisedException;
			}
			public TerminalWorker_CompletedInfo(string InputFilePath, string TerminalData)
			{
				_InputFilePath = InputFilePath;
				_TerminalData = TerminalData;
			}
		}

		/// <summary>
		/// Every Close() in this form ends up here. Hiding the shared progress dialog and exiting
		/// the message loop means that closing the form ends the process.
		/// </summary>
		private void MainHiddenForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			MyApp.ProgressDialog.Hide();
			Application.ExitThread();
			Application.Exit();
		}

		private void Form_Load(System.Object eventSender, System.EventArgs eventArgs)
		{
			// Start returns true only when a terminal transfer was launched in the background.
			// Every synchronous path returns false, so the application exits at once.
			this.Hide();
			if (!this.Start()) {
				Application.Exit();
			}
		}

		#region Start and Process automatic terminal transfer


		/// <summary>
		/// Shows the progress dialog first, and DoEvents lets it paint before the worker thread
		/// starts reading the file.
		/// </summary>
		public void StartTerminalTransferAsync(string inputFilePath)
		{
			MyApp.ProgressDialog.Show(this, true, false);
			MyApp.ProgressDialog.ReportProgress("Visualizzazione in terminal server", "Inizializzazione...", string.Empty);

			Application.DoEvents();

			TerminalWorker_StartInfo startInfo = new TerminalWorker_StartInfo();
			startInfo.InputFilePath = inputFilePath;

			TerminalWorker.RunWorkerAsync(startInfo);
		}

		/// <summary>
		/// Classifies the clipboard reply. Returns 0 when the text lacks the reply prefix or the
		/// answer is ANNULLAT. Returns 1 for ELIMINAT or VISUALIZ, and then deletes inputFile.
		/// Returns -1 for any other answer, for a first line that does not split into exactly two
		/// parts on '=', or when reading throws. Example: a first line ending in "= visualiz" is
		/// trimmed and upper-cased to VISUALIZ, giving 1.
		/// </summary>
		private int TerminalWorker_CheckDataGrabbing(string inputFile)
		{
			try {
				string terminalData = System.Windows.Forms.Clipboard.GetText();
				// Only the first line, up to the first carriage return, is examined.
				if (terminalData.StartsWith("@AVES", StringComparison.CurrentCultureIgnoreCase)) {
					int lineBreakIdx = terminalData.IndexOf("\r");
					string firstLine;
					if (lineBreakIdx == -1) {
						firstLine = terminalData;
					} else {
						firstLine = terminalData.Substring(0, lineBreakIdx);
					}
					int rowRes = -1;
					string[] firstLineSplit = firstLine.Split('=');
					// A line such as "X=A=B" splits into three parts and leaves the result at -1.
					if ((firstLineSplit.Length == 2)) {
						string commandAnswer = firstLineSplit[1].Trim().ToUpper();
						switch (commandAnswer) {
							case "ELIMINAT":
							case "VISUALIZ":
								FilesUtils.TryToDelete(inputFile);
								rowRes = 1;
								break;
							case "ANNULLAT":
								rowRes = 0;
								break;
							default:
								break;
						}
					}
					return rowRes;
				}
			} catch (Exception ex) {
				MyApp.Logs.AppendError(ex);
				return -1;
			}
			return 0;
		}


		private void TerminalWorker_ProgressChanged(System.Object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
		}

		private void TerminalWorker_DoWork(System.Object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			TerminalWorker_StartInfo startInfo = (TerminalWorker_StartInfo)e.Argument;

			try {

				e.Result = new TerminalWorker_CompletedInfo(startInfo.InputFilePath, null);

				// The version line is computed once from the application version, before the file
				// is read.
				string toAddVersionLine = string.Format("@VERSIONE={0}", AvesUtils.App.GetAvesTerminalFormatVersion(MyProject.Application.Info.Version, true));

				System.Text.StringBuilder preparedFileContent = new System.Text.StringBuilder();
				using (StreamReader reader = AvesUtils.File.OpenTerminalFile(startInfo.InputFilePath)) {
					string line;
					Int16 rowNum = 0;
					while (reader.Peek() >= 0) {
						line = reader.ReadLine();
						line = line.Replace("@NOME", "@NOMD", true);
						rowNum += 1;
						// Example: input lines A, B, C become A, the VISUAL command line, the
						// version line, B, C.
						if (rowNum == 2) {
							preparedFileContent.AppendLine("@AVES=VISUAL");
							preparedFileContent.AppendLine(toAddVersionLine);
							preparedFileContent.AppendLine(line.TrimEnd());
						} else {
							if (line.TrimEnd().IsEqual("@AVES=?", true)) {
								line = "@AVES=LOCALENC";
							}
							preparedFileContent.AppendLine(line.TrimEnd());
						}
					}
				}
				// Drops the final line break left by AppendLine, so the clipboard text does not
				// end with an empty line.
				e.Result = new TerminalWorker_CompletedInfo(startInfo.InputFilePath, preparedFileContent.ToString().TrimEnd("\r\n", StringComparison.CurrentCultureIgnoreCase));
			} catch (Exception ex) {
				e.Result = new TerminalWorker_CompletedInfo(ex);
			}
		}

		private void TerminalWorker_RunWorkerCompleted(System.Object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			
			TerminalWorker_CompletedInfo compInfo = (TerminalWorker_CompletedInfo)e.Result;

			try {
				
				// On failure, the error is shown on the progress dialog and the details are
				// logged. On success, the prepared text replaces the clipboard and polling begins.
				switch (compInfo.Result) {
					case TerminalWorker_CompletedInfo.Results.Failed: {
							MyApp.ProgressDialog.ReportError(null, "Trasferimento dati fallito", string.Empty, 3);
							System.Text.StringBuilder errorsDetail = new System.Text.StringBuilder();
							errorsDetail.AppendLine("Trasferimento dati fallito");
							errorsDetail.AppendFormat("-InputFilePath: {0}", compInfo.InputFilePath.GetNotNull()).AppendLine();
							errorsDetail.AppendFormat("-TerminalData: {0}", compInfo.TerminalData.GetNotNull()).AppendLine();
							errorsDetail.AppendFormat("-Result: {0}", compInfo.Result.ToString()).AppendLine();
							if ((compInfo.RaisedException != null)) {
								errorsDetail.AppendFormat("-Exception: {0}", compInfo.RaisedException.ToString()).AppendLine();
							}
							MyApp.Logs.AppendError(errorsDetail.ToString());
							break;
						}
					case TerminalWorker_CompletedInfo.Results.SuccesfullyCompleted: {
							MyApp.ProgressDialog.ReportProgress(null, "Trasferimento in corso...", string.Empty);
							System.Windows.Forms.Clipboard.Clear();
							System.Threading.Thread.Sleep(200);
							System.Windows.Forms.Clipboard.SetText(compInfo.TerminalData);
							terminalDataInputFilePath = compInfo.InputFilePath;
							// The start time must be recorded before the timer starts, because
							// each tick measures the elapsed time from it.
							terminalDataGrabbingCheckStartTime = DateTime.Now;
							TerminalWaiterTimer.Start();
							break;
						}
				}
			} catch (Exception ex) {
				// A clipboard call that throws lands here, and closing the form then exits the
				// application.
				MyApp.Logs.AppendError(ex);
				ShowErrorMessage("Si è verificato un errore imprevisto e l'applicazione verrà terminata");
				this.Close();
			}
		}

		private void TerminalWaiterTimer_Tick(System.Object sender, System.EventArgs e)
		{
			if (!terminalDataGrabbingCheckInProgress) {
				try {
					terminalDataGrabbingCheckInProgress = true;
					DateTime currentTime = DateTime.Now;
					TimeSpan elapsed = currentTime.Subtract(terminalDataGrabbingCheckStartTime);
					// Example: checking started at 10:00:00, and a tick at 10:05:01 gives about
					// 5.02 minutes, which exceeds the 5-minute limit.
					if ((elapsed.TotalMinutes > TERMINAL_DATA_GRABBING_CHECK_MINS_TIMEOUT)) {
						MyApp.ProgressDialog.ReportError(null, "Il client non risponde, operazione annullata", string.Empty, 3);
						MyApp.ProgressDialog.Hide();
						this.Close();
					}
					int result = TerminalWorker_CheckDataGrabbing(terminalDataInputFilePath);
					switch (result) {
						// -1 leaves the timer running, so the clipboard is checked again on the
						// next tick 500 ms later.
						case -1:
							break;
						case 0:
							TerminalWaiterTimer.Stop();
							MyApp.ProgressDialog.ReportProgress(null, "Trasmissione completata", string.Empty, 1);
							break;
						case 1:
							TerminalWaiterTimer.Stop();
							MyApp.ProgressDialog.ReportProgress(null, "Dati trasferiti", string.Empty, 1);
							break;
						default:
							TerminalWaiterTimer.Stop();
							MyApp.ProgressDialog.ReportProgress(null, "Trasmissione terminata in maniera imprevista", string.Empty, 1);
							break;
					}

					// A final answer of 0 or 1 ends the run. DoEvents lets the last progress
					// message paint before the dialog hides and the form closes.
					if ((result >= 0)) {
						Application.DoEvents();
						MyApp.ProgressDialog.Hide();
						this.Close();
					}

				} finally {
					// Cleared in finally, so an exception thrown by a check does not block every
					// later tick.
					terminalDataGrabbingCheckInProgress = false;
				}
			}
		}

		#endregion

		
		/// <summary>
		/// Decides the whole run from the full command line and returns true only for a terminal
		/// transfer. Positions use 1-based VB string functions. Example: for "C:\x\doc.ave pwd",
		/// ".ave" is at position 9, the name becomes Mid(1, 12) = "C:\x\doc.ave", and the password
		/// becomes Mid(14) = "pwd".
		/// </summary>
		private bool Start()
		{
			string cString = string.Empty;
			string Comando = string.Empty;
			bool PROFILE = false;

			Utils.ExecuteShellCommandResultInfo shellInfo = null;

			try {
				Password = string.Empty;
				NOMEFILE = ApplicationsUtils.GetFullCommandLine();

				// Adding 1 turns the 0-based IndexOf result into a 1-based position, so 0 means
				// not found. .TXT is tried only when .ave is absent.
				var AperturaComando = NOMEFILE.IndexOf(".ave", StringComparison.CurrentCultureIgnoreCase) + 1;
				if (AperturaComando == 0) {
					AperturaComando = NOMEFILE.IndexOf(".TXT", StringComparison.CurrentCultureIgnoreCase) + 1;
				}
				// With neither extension present, the path is opened with its shell association
				// and the app exits.
				if (AperturaComando == 0 && !NOMEFILE.EndsWith(".ave", StringComparison.CurrentCultureIgnoreCase)) {
					MyApp.Logs.AppendFormatInfo("Visualizzazione del file '{0}' in corso...", NOMEFILE);

					shellInfo = Utils.ExecuteShellCommand(NOMEFILE, "", false);
					if (shellInfo.ShellError == Utils.ExecuteShellCommandResultInfo.ShellErrors.NoError) {
						MyApp.Logs.AppendFormatInfo("Visualizzazione del file '{0}' effettuata con successo.", NOMEFILE);
					} else {
						MyApp.Logs.AppendFormatError("Visualizzazione del file '{0}' fallita a causa del seguente errore: {1}", NOMEFILE, shellInfo.ShellError.ToString());
					}
					return false;

				} else {

					//'========================================================================================
					//'Vera per l'apertura di un determinato tipo di documenti dal terminale LINEA4
					//'========================================================================================
					var DIRECT_LINEA4 = false;
					// With the @LOCALE token present, the path is the text before it minus one
					// separator character. Example: "C:\a.ave @LOCALE" has the token at 10, giving
					// Mid(1, 8) = "C:\a.ave".
					if (Strings.InStr(NOMEFILE, "@LOCALE", CompareMethod.Binary) > 0) {
						DIRECT_LINEA4 = true;
						NOMEFILE = Strings.Mid(NOMEFILE, 1, Strings.InStr(NOMEFILE, "@LOCALE", CompareMethod.Binary) - 2);
					} else {
						Password = Strings.Mid(NOMEFILE, AperturaComando + 5);
						NOMEFILE = Strings.Mid(NOMEFILE, 1, AperturaComando + 3);
					}
					//'========================================================================================


					if (!(!NOMEFILE.IsEmpty() && File.Exists(NOMEFILE))) {
						// A missing or empty path is logged, shown as a warning, and ends the run.
						MyApp.Logs.AppendFormatAlert("Il path specificato in in input non è valido ({0}). Operazione annullata.", NOMEFILE.GetNotNull());

						this.ShowWarningMessage("Il file specificato non è valido. Operazione annullata.");

						return false;
					}


					// A file containing a LOCALE answer row goes to the asynchronous clipboard
					// transfer, which keeps the app alive for the timer.
					if (aveFileIsTerminalFile(NOMEFILE)) {

						StartTerminalTransferAsync(NOMEFILE);
						return true;
					} else {

						// Treats the file as a parameter list. The first six characters of each
						// row are the key and the value starts at position 7. Later rows override
						// earlier ones. @DATA appends to PERCDEST, so it must follow @PERC:
						// "@PERC=C:\D\" then "@DATA=X1" gives "C:\D\X1\".
						using (StreamReader reader = AvesUtils.File.OpenTerminalFile(NOMEFILE)) {
							while ((reader.Peek() >= 0)) {
								string row = reader.ReadLine();
								string paramsKey = Strings.Mid(row, 1, 6);
								switch (paramsKey) {
									case "@PERC=":
										{
											PERCDEST = Strings.Mid(row, 6 + 1);
											break;
										}
									case "@NOMD=":
									case "@NOME=":
										{
											// Replaces the command-line path with the archive name
											// from the file. Password derivation later uses this
											// value.
											NOMEFILE = Strings.Mid(row, 6 + 1);
											break;
										}
									case "@CANC=":
										{
											Comando = Strings.Mid(row, 6 + 1);
											break;
										}
									case "@DATA=":
										{
											string DATA = Strings.Mid(row, 6 + 1);
											PERCDEST = PERCDEST + DATA + "\\";
											break;
										}
									case "@MAIL=":
										{
											// A mail row also sets PROFILE, which selects the mail
											// branch after extraction.
											Mail = cambiaDominioEmail(Strings.Mid(row, 6 + 1));
											PROFILE = true;
											break;
										}
									case "@OGGE=":
										{
											cString = Strings.Mid(row, 6 + 1);
											break;
										}
									case "@PERD=":
										{
											PercOUTPUT = Strings.Mid(row, 6 + 1);
											break;
										}
									case "@EXPO=":
										{
											FlagEXPO = true;
											break;
										}
									case "@SHOW=":
										{
											string[] res = row.Split(new char[] { '=' });
											// Only a sole value of NO (trimmed, any case) turns
											// extraction-only on. Any other value turns it off,
											// including text containing a second '='.
											if (res.Length == 2 && !res[1].IsEmpty() && res[1].Trim().IsEqual("NO", true)) {
												FlagExtractOnly = true;
											} else {
												FlagExtractOnly = false;
											}
											break;
										}
									case "@NQRY=":
										{
											Nqry = Strings.Mid(row, 6 + 1);
											if (Nqry.Trim().Length > 0) {
												// Console mode suppresses the message boxes shown by
												// the Show*Message helpers.
												MyApp.EnableConsoleMode();
											}
											break;
										}
									case "@VERS=":
										{
											int sep = row.IndexOf("=");
											if (sep >= 0) {
												// Everything after the first '=' is parsed as the
												// version.
												AVESVERSION = Utilities.Utils.GetAvesVersionFromInputFileFormat(row.Substring(sep + 1, row.Length - sep - 1));
											}
											break;
										}
									default:
										{
											break;
										}
								}
							}
						}
						// Removes any error response left for the same request before this run
						// writes its own.
						FilesUtils.TryToDelete(PercOUTPUT + "R" + Nqry + ".ERR", true);

						if (!Comando.IsEmpty()) {
							// The first Dir call sets the pattern and returns the first match.
							// Each Dir() with no arguments returns the next match, until it
							// returns an empty string. Every file in PERCDEST whose name starts
							// with the @CANC value is deleted.
							var cString2 = Microsoft.VisualBasic.FileSystem.Dir((PERCDEST + Comando + "*"), FileAttribute.Normal);
							while (!string.IsNullOrEmpty(cString2)) {
								Microsoft.VisualBasic.FileSystem.Kill((PERCDEST + cString2));
								cString2 = Microsoft.VisualBasic.FileSystem.Dir();
							}
							System.Windows.Forms.Application.DoEvents();
							System.Threading.Thread.Sleep(200);
							System.Windows.Forms.Application.DoEvents();
							// Reports ELIMINAT to the caller and exits without extracting
							// anything.
							MyProject.Computer.Clipboard.SetText("@AVES=ELIMINAT");

							return false;
						}

						if (PERCDEST.IsEmpty() || NOMEFILE.IsEmpty()) {
							// A missing destination or archive name ends the application
							// immediately.
							Microsoft.VisualBasic.CompilerServices.ProjectData.EndApp();
						}

						//The most recently used path/files
						m_cExtractToMRU = new cMRU();
						m_cZipMRU = new cMRU();

						// Old folders are pruned before a new one is named from the current minute
						// plus a seven-digit index. That layout must match the pattern in
						// clearOldTempFiles.
						this.clearOldTempFiles();
						string tempDirName = (DirectoriesUtils.GetNotExistentDirectoryName(MyApp.AppTempDirPath,
																						   DateTime.Now.ToString("yyyyMMddHHmm-"),
																						   DirectoriesUtils.NotExistentDirectoryNameIdentifiers.BySevenDigitIndex));
						string tempDirPath = PathsUtils.CombineWinPath(MyApp.AppTempDirPath, tempDirName);

						// ".zip" is appended unless already present. Example: "C:\D\" and "doc"
						// give "C:\D\doc.zip".
						string cFile = PathsUtils.CombineWinPath(new string[] { PERCDEST, NOMEFILE }) + (NOMEFILE.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ? "" : ".zip");
						// The recovery attempt only logs its outcome. If the archive is still
						// missing, ExtractFileFromArchive throws a managed exception.
						if (!File.Exists(cFile)) {
							MyApp.Logs.AppendFormatDebug("Impossibile individuare l'archivizio: '{0}', avviato tentativo di recupero dell'archivio con vecchio nome", cFile);
							Exception exConvert;
							bool convertRes = Utilities.OldFileConversionUtils.TryToCorrectInexistentFile(cFile, NOMEFILE, tempDirPath, AVESVERSION, out exConvert);
							if (!convertRes && exConvert != null) {
								MyApp.Logs.AppendFormatAlert("Tentativo di recupero nuovo nome dell'archivio terminato. Conversione del nome del file fallita a causa del seguente errore: {0}", exConvert.ToString());
							} else if (!convertRes) {
								MyApp.Logs.AppendFormatAlert("Tentativo di recupero nuovo nome dell'archivio terminato. Nessun archivio con vecchio nome disponibile per la conversione");
							} else {
								MyApp.Logs.AppendDebug("Tentativo di recupero nuovo nome dell'archivio completato con successo");
							}
						}
						FileInfo file = ExtractFileFromArchive(cFile, tempDirPath);
						// NOMEFILE becomes the bare name of the first zip entry. Every later path
						// joins it with tempDirPath.
						NOMEFILE = file.Name;

						if (PROFILE) {
							// Writes the mail request with the extracted file as attachment, then
							// runs sendmail.exe with mail.txt.
							this.creaFileSendMail(PathsUtils.CombineWinPath(new string[] { tempDirPath, NOMEFILE }), cString, "Invio mail da Aves");

							string sendMailApp = Path.Combine(MyApp.AppWorkingDirectory, "sendmail.exe");
							string sendMailInput = PathsUtils.CombineWinPath(MyApp.AppWorkingDirectory, "mail.txt");
							MyApp.Logs.AppendDebug("Avvio SendMail");

							Utils.ExecuteShellCommand(sendMailApp, sendMailInput, false);

							System.Windows.Forms.Application.DoEvents();
							if (DIRECT_LINEA4) {
								// The VISUALIZ reply is sent here only when the command line
								// carried the @LOCALE token.
								MyProject.Computer.Clipboard.SetText("@AVES=VISUALIZ");
								System.Windows.Forms.Application.DoEvents();
							}
							return false;

						} else if (FlagEXPO) {

							// Runs only when the extracted file exists and the output folder
							// exists. Otherwise control falls through to the shared VISUALIZ reply
							// below.
							if (File.Exists(PathsUtils.CombineWinPath(new string[] { tempDirPath, NOMEFILE })) && !(PercOUTPUT.IsEmpty()) && Directory.Exists(PercOUTPUT)) {

								MyApp.Logs.AppendDebug("Inizio esportazione del file per il web booking...");

								FileInfo currentFileWB = new FileInfo(PathsUtils.CombineWinPath(new string[] { tempDirPath, NOMEFILE }));
								FileInfo fileOUtput = new FileInfo(PathsUtils.CombineWinPath(new string[] { PercOUTPUT, NOMEFILE }));

								if ((currentFileWB.Exists)) {
									// Copies with overwrite and writes the .QRY response, then
									// deletes the temp copy.
									currentFileWB.CopyTo(fileOUtput.FullName, true);
									MyApp.Logs.AppendDebug(string.Format("Copiato il file '{0}' nel percorso '{1}'", currentFileWB.FullName, PercOUTPUT));
									this.creaFileperWb(NOMEFILE, Nqry);
									MyApp.Logs.AppendDebug("Creato il file di risposta per il WebBooking");
									if (FilesUtils.TryToDelete(currentFileWB.FullName, true)) {
										MyApp.Logs.AppendDebug(string.Format("Eliminato il file di input ({0})", currentFileWB.FullName));
									}
								} else {
									MyApp.Logs.AppendError(string.Format("Impossibile copiare il file '{0}' nel percorso '{1}' perchè non esiste", currentFileWB.FullName, PercOUTPUT));
								}
								return false;
							}

						} else if (FlagExtractOnly) {

							// Copies every file in the temp folder into PercOUTPUT, creating it if
							// needed and overwriting existing files, then deletes the temp folder.
							if (File.Exists(PathsUtils.CombineWinPath(new string[] { tempDirPath, NOMEFILE })) && !(PercOUTPUT.IsEmpty())) {
								DirectoryInfo TmpDirectoryToExtract = new DirectoryInfo(tempDirPath);
								DirectoryInfo DirectoryOutput = new DirectoryInfo(PercOUTPUT);
								MyApp.Logs.AppendInfo("Estrazione dei file senza visualizzazione in: " + DirectoryOutput.FullName);
								if ((!DirectoryOutput.Exists)) {
									DirectoryOutput.Create();
								}
								var filesToExtract = TmpDirectoryToExtract.GetFiles();
								for (int i = 0; i < filesToExtract.Length; i++) {
									FileInfo fileToExtract = filesToExtract[i];
									fileToExtract.CopyTo(PathsUtils.CombineWinPath(new string[] { PercOUTPUT, fileToExtract.Name }), true);
								}
								TmpDirectoryToExtract.Delete(true);
								return false;
							}

						} else {

							MyApp.Logs.AppendInfo("Visualizzazione del file");

							string fileToOpen = PathsUtils.CombineWinPath(tempDirPath, NOMEFILE);

							if (File.Exists(fileToOpen)) {
								MyApp.Logs.AppendDebug(string.Format("Visualizzazione del documento '{0}'", fileToOpen));
								shellInfo = Utils.ExecuteShellCommand(fileToOpen, string.Empty, false);
							}

						}

						// When no application is associated with the file type, Notepad opens the
						// file instead.
						if (shellInfo != null && shellInfo.ShellError == Utils.ExecuteShellCommandResultInfo.ShellErrors.ApplicationNotFound) {
							MyApp.Logs.AppendDebug(string.Format("Visualizzazione del documento '{0}' tramite notepad", PathsUtils.CombineWinPath(tempDirPath, NOMEFILE)));
							shellInfo = Utils.ExecuteShellCommand("NOTEPAD.EXE", PathsUtils.CombineWinPath(tempDirPath, NOMEFILE), false);

						}

						// Sent on every path that reaches here, including fall-throughs from the
						// export and extract branches. The viewer's window is then brought
						// forward.
						TrySetTextOnClipboard("@AVES=VISUALIZ");
						if (shellInfo != null) {
							Utils.ActivateOpenedFileForm(shellInfo.Process, NOMEFILE);
						}

						return false;

					}
				}
			} catch (AppManagedException ex) {

				//' ---------------------------------------------------------------------------------------------
				this.ShowWarningMessage(ex.CustomerErrorMessage);
				//' ---------------------------------------------------------------------------------------------
				this.AppendErrorOnResponseFile(PercOUTPUT, Nqry, ex.InternalErrorMessage);

				// Expected failures show their customer message, write the internal message to the
				// response file in export mode, and send the ANNULLAT reply.
				MyProject.Computer.Clipboard.SetText("@AVES=ANNULLAT");
				return false;
			} catch (Exception ex) {

				// Unexpected failures are logged in full, but only ex.Message goes to the response
				// file.
				MyApp.Logs.AppendError(ex);
				//' ---------------------------------------------------------------------------------------------
				this.ShowWarningMessage("Si è verificato un errore imprevisto, consultare i log per maggiori informazioni");
				//' ---------------------------------------------------------------------------------------------
				this.AppendErrorOnResponseFile(PercOUTPUT, Nqry, ex.Message);

				MyProject.Computer.Clipboard.SetText("@AVES=ANNULLAT");
				return false;

			}

		}

		/// <summary>
		/// Makes up to three attempts. Each attempt pumps messages, waits 200 ms and sets the text,
		/// because SetText can throw while another process holds the clipboard. Failures are logged
		/// as alerts, and false is returned after the third failure.
		/// </summary>
		private bool TrySetTextOnClipboard(string text)
		{
			bool success = false;
			int tries = 0;
			do {
				try {
					Application.DoEvents();
					System.Threading.Thread.Sleep(200);
					MyProject.Computer.Clipboard.SetText(text);
					Application.DoEvents();
					success = true;
				} catch (Exception ex) {
					MyApp.Logs.AppendAlert("Set data on clipboard:" + ex.ToString());
				} finally {
					tries += 1;
				}
			} while (!success && tries < 3);

			return success;
		}

		/// <summary>
		/// Tries up to three passwords, stopping at the first Load that does not throw. Attempt 0
		/// derives the password from NOMEFILE, attempt 1 from the first entry name upper-cased, and
		/// attempt 2 from NOMEFILE upper-cased. Upper-casing matters because the derivation can
		/// emit lowercase: 'A' plus 34 is 'c'.
		/// </summary>
		private FileInfo ExtractFileFromArchive(string zipFilePath, string percorsoUnzip)
		{
			Unzipper unzipper = null;
			bool Sbloccato = false;
			try {
				if (zipFilePath.IsEmpty() || !File.Exists(zipFilePath)) {
					MyApp.Logs.AppendAlert(string.Format("File da visualizzare non disponibile. Il file '{0}' non esiste o non è raggiungibile.", zipFilePath));
					throw new AppManagedException("Impossibile visualizzare il file perchè non più esistente o raggiungibile");
				}
				int tentativo = 0;
				while ((!Sbloccato & tentativo <= 2)) {
					try {
						switch (tentativo) {
							case 0: {
									Password = this.encryptValue(NOMEFILE);
									break;
								}
							case 1: {
									//' Prova a vedere se il nome del file è un nome troncato'
									//' Codifica il nome del primo file contenuto nello zip'
									Password = string.Empty;
									var files = Unzipper.GetContainedFiles(zipFilePath);
									if ((files != null) && (files.Length > 0)) {
										Password = encryptValue(files[0]).ToUpper();
									}
									break;
								}
							case 2: {
									Password = this.encryptValue(NOMEFILE).ToUpper();
									break;
								}
						}
						// Disposes the instance left by a failed Load before creating a new one.
						if ((unzipper != null)) {
							unzipper.Dispose();
						}
						unzipper = new Unzipper();
						unzipper.Load(zipFilePath, Password);
						Sbloccato = true;
					} catch (Exception) {
						tentativo += 1;
					}
				}
				if (!Sbloccato) {
					throw new AppManagedException("Impossibile estrarre il documento dall'archivio protetto a causa di un errore imprevisto",
												  "Impossibile estrarre il documento dall'archivio protetto a causa del seguente errore: Impossibile individuare una password per decomprimere l'archivio");
				}
				//' ---------------------------------------------------------------------------------------------
				Dictionary<string, string> invalidNamesEntries = unzipper.GetsAndRenameInvalidZipEntries();
				if ((invalidNamesEntries != null) && invalidNamesEntries.Count > 0) {
					// Entries with invalid names have already been renamed by the call above. This
					// only logs that it happened.
					MyApp.Logs.AppendFormatAlert("All'interno del file compresso '{0}' è stato individuato almeno un file con un nome non valido ed è stato conseguentemente rinominato", zipFilePath);
				}
				//' ---------------------------------------------------------------------------------------------
				// Elimina eventuali files con lo stesso nome nella directory destinazione
				if ((unzipper != null)) {
					// Deletes same-named files already in the target folder, so they do not
					// collide with extraction.
					for (int i = 0; i < unzipper.FileCount; i++) {
						if (!unzipper[i].IsEmpty()) {
							// Elimina il file se esiste nella cartella di destinazione
							string fileName = PathsUtils.CombineWinPath(percorsoUnzip, unzipper[i]);
							if (File.Exists(fileName)) {
								FilesUtils.TryToDelete(fileName);
							}
						}
					}
				}
				Exception unzipException = null;
				if (unzipper.Unzip(percorsoUnzip, Password, ref unzipException)) {
					MyApp.Logs.AppendInfo(string.Format("Il file '{0}' è stato correttamente decompresso nella directory {1}", unzipper.ZipFileName, percorsoUnzip));
				} else {
					MyApp.Logs.AppendAlert(string.Format("Il file '{0}' non è stato decompresso nella directory {1} a cusa del seguente errore: {2}", unzipper.ZipFileName, percorsoUnzip, unzipException.Message));
					// A failed unzip removes the whole temp folder before throwing.
					Aves.Net.Tools.SDK.Core.DirectoriesUtils.TryToDelete(percorsoUnzip);
					throw new AppManagedException("Impossibile estrarre il documento dall'archivio protetto a causa di un errore imprevisto", "Impossibile estrarre il documento dall'archivio protetto a causa del seguente errore: " + unzipException.Message);

				}
				// Only the first entry is returned. FileInfo resolves a bare name against the
				// current directory, but Start uses only its Name.
				FileInfo extractedFile = new FileInfo(unzipper[0]);
				return extractedFile;
			} catch (AppManagedException ex) {
				throw ex;
			} catch (Exception ex) {
				// Wraps any other exception, so Start's managed-exception handler shows a generic
				// customer message.
				throw new AppManagedException("Impossibile estrarre il documento dall'archivio a causa di un errore imprevisto", ex.Message);
			} finally {
				if ((unzipper != null)) {
					// Always disposed, whether extraction succeeded or threw.
					unzipper.Dispose();
					unzipper = null;
				}
			}
		}

		/// <summary>
		/// True when any trimmed row equals the LOCALE or LOCALENC answer, ignoring case. Uses a
		/// plain StreamReader rather than the terminal-file reader used elsewhere.
		/// </summary>
		private bool aveFileIsTerminalFile(string filePath)
		{
			using (StreamReader file = new StreamReader(filePath)) {
				while ((file.Peek() >= 0)) {
					string row = file.ReadLine().Trim();
					if ((row.IsEqual("@AVES=LOCALE", true) || row.IsEqual("@AVES=LOCALENC", true))) {
						return true;
					}
				}
			}
			return false;
		}


		/// <summary>
		/// Deletes temp subfolders whose names follow the stamp layout and whose stamp is more than
		/// two hours old. The length check keeps only names of exactly 20 characters. Returns false
		/// only after a logged exception, and Start ignores the result.
		/// </summary>
		private bool clearOldTempFiles()
		{
			try {
				DirectoryInfo tempDir = new DirectoryInfo(MyApp.AppTempDirPath);
				if ((!tempDir.Exists)) {
					return true;
				}
				foreach (DirectoryInfo dir in tempDir.GetDirectories("????????????-???????", SearchOption.TopDirectoryOnly)) {
					if (dir.Name.Length == "????????????-???????".Length) {
						DateTime dt;
						if (DateTime.TryParseExact(dir.Name.Substring(0, dir.Name.IndexOf("-")), "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) {
							DateTime CurrentDateTime = DateTime.Now;
							TimeSpan elapsed = CurrentDateTime.Subtract(dt);
							if ((elapsed.TotalHours > 2)) {
								Aves.Net.Tools.SDK.Core.DirectoriesUtils.TryToDelete(dir.FullName);
							}
						}
					}
				}
				return true;
			} catch (Exception ex) {
				MyApp.Logs.AppendError(ex);
				return false;
			}
		}

		/// <summary>
		/// For positions 1 to 15, upper-cases each character and adds a fixed offset: -4 at 3, 4, 8
		/// and 11; 15 at 2, 5, 10, 12 and 13; 34 at the rest. Characters past 15 are ignored. Blank
		/// characters emit nothing but still use up their position. Example: "AB" gives 65+34 = 'c'
		/// and 66+15 = 'Q', so "cQ". Any exception yields an empty string.
		/// </summary>
		private string encryptValue(string valueToEncrypt)
		{
			try {
				string esportazione = "";
				int add_value = 0;
				for (int i = 1; (i <= 15); i++) {
					// Costruisce una stringa
					add_value = 5;
					if ((i == 3) || (i == 4) || (i == 8) || (i == 11)) {
						add_value = -4;
					} else if ((i == 2) || (i == 5) || (i == 10) || (i == 12) || (i == 13)) {
						add_value = 15;
					} else if ((i == 1) || (i == 6) || (i == 7) || (i == 9) || (i == 14) || (i == 15)) {
						add_value = 34;
					}
					if (i <= valueToEncrypt.Length) {
						var parteString = valueToEncrypt.Substring(i - 1, 1);
						if (!String.IsNullOrEmpty(parteString.Trim())) {
							esportazione = esportazione + Microsoft.VisualBasic.Strings.Chr(Microsoft.VisualBasic.Strings.Asc(parteString.ToUpper()) + add_value).ToString();
						}
					}
				}
				return esportazione;
			} catch (Exception) {
				return string.Empty;
			}
		}

		/// <summary>
		/// Writes mail.txt in the application directory, one keyed row per field, with the
		/// recipient taken from Mail. An empty subject is replaced by the default subject.
		/// </summary>
		private void creaFileSendMail(string allegato, string oggetto, string corpo)
		{
			if ((oggetto.IsEmpty())) {

				oggetto = "Invio mail da Aves";
			}

			string sendMailFile = PathsUtils.CombineWinPath(MyProject.Application.Info.DirectoryPath, "mail.txt");

			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.AppendLine("@BOM_=");
			sb.AppendLine("@A___=" + Mail);
			sb.AppendLine("@CC__=");
			sb.AppendLine("@OGGE=" + oggetto);
			sb.AppendLine("@TIPO=ARCHIVIADOC");
			sb.AppendLine("@CORP=" + corpo);
			sb.AppendLine("@FILE=" + allegato);
			sb.AppendLine("@SHOW=SI");
			sb.AppendLine("@EOM_=");

			AvesUtils.File.WriteAllTextOnTerminalFile(sendMailFile, sb.ToString());

		}

		private void creaFileperWb(string nomefile, string nrDomanda)
		{
			if ((Directory.Exists(PercOUTPUT))) {
				string filepath = string.Format("{0}\\V{1}.QRY", PercOUTPUT, nrDomanda);
				if ((File.Exists(filepath))) {
					File.Delete(filepath);
				}
				string _OutputFileContent;
				if ((File.Exists(PercOUTPUT + "\\" + nomefile))) {
					_OutputFileContent = "@OK\r\nNOMFIL=" + nomefile;
				} else {
					_OutputFileContent = "@ER\r\nERRORE=File non trovato. " + PercOUTPUT + "\\" + nomefile;
				}
				AvesUtils.File.WriteAllTextOnTerminalFile(PercOUTPUT + "\\V" + nrDomanda + ".QRY", _OutputFileContent);
			}
		}

		private string cambiaDominioEmail(string EmailOriginale)
		{
			//verifico che non ci sia qualcosa di brutto nella mail di input
			if (string.IsNullOrEmpty(EmailOriginale))
				return EmailOriginale;

			string currentDir = MyProject.Application.Info.DirectoryPath;
			string emailNuova = EmailOriginale;
			// Null, empty or @-less input is returned unchanged. With more than one '@', only the
			// first two parts are used, so text after the second '@' is dropped.
			string[] emailProcessType = EmailOriginale.Split('@');
			if (emailProcessType.Length < 2)
				return emailNuova;

			string nomeUser = emailProcessType[0];
			string CurrentDomain = emailProcessType[1];

			//'==================================================================
			//'Se esiste email.ini
			//'==================================================================
			if ((Microsoft.VisualBasic.FileSystem.Dir(currentDir+"\\email.ini", FileAttribute.Normal) != ""))
			{
				// Looks up the current domain as a key in the Email section of email.ini. Example:
				// a key A=B turns "name@A" into "name@B". An empty result keeps the original
				// address.
				string dominioAssociato = leggi("Email", CurrentDomain, currentDir+"\\email.ini");
				if (dominioAssociato != "")
				{
					emailNuova = string.Concat(nomeUser, "@", dominioAssociato);
				}
			}
			return emailNuova;
		}

		private string leggi(string Sez, string Key, string File)
		{
			var retVal = new StringBuilder(255);
			// Reads an INI value into a 255-character buffer, with an empty default, and returns
			// exactly the number of characters copied.
			var nRetLen = Utils.GetPrivateProfileString(Sez, Key, "", retVal, 255, File);

			return Strings.Left(retVal.ToString(), nRetLen);
		}

		private void ShowInfoMessage(string msg)
		{
			// These helpers show and log messages only in interactive, non-export runs. Otherwise
			// the message is neither shown nor logged.
			if (!MyApp.ConsoleMode && !FlagEXPO) {
				MyApp.Logs.AppendInfo(msg);
				MessageBox.Show(msg, MyApp.FullAppTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void ShowErrorMessage(string msg)
		{
			if (!MyApp.ConsoleMode && !FlagEXPO) {
				MyApp.Logs.AppendError(msg);
				MessageBox.Show(msg, MyApp.FullAppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void ShowWarningMessage(string msg)
		{
			if (!MyApp.ConsoleMode && !FlagEXPO) {
				MyApp.Logs.AppendAlert(msg);
				MessageBox.Show(msg, MyApp.FullAppTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Writes only in export mode, to the same .ERR path Start deletes at the beginning. The
		/// prefix is joined to the message with no separator. A failed write is only logged. The
		/// parameters shadow the fields of the same name.
		/// </summary>
		public void AppendErrorOnResponseFile(string PercOUTPUT, string Nqry, string errorMessage)
		{
			if (FlagEXPO) {
				try {
					AvesUtils.File.WriteAllTextOnTerminalFile(PercOUTPUT + "R" + Nqry + ".ERR", "VisualizzaDoc" + errorMessage);
				} catch (Exception ex) {
					MyApp.Logs.AppendError(ex);
				}
			}
		}
	}
}
