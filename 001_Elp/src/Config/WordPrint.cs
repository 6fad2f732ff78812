/*
 * Drives a Word automation instance that prints a document through the program's virtual printer
 * driver and can log page details. Calls are expected in order: Initialize starts the application,
 * Open opens the file read-only and records filePath, Print sends the active document to the
 * virtual driver with output directed to a file, and Close then ShutDown release the document and
 * then the application. WordObj, DocumentsObj and DocumentObj are the shared COM handles. Each
 * release step calls Marshal.ReleaseComObject and then nulls the field, so a second call does
 * nothing. Outcomes are returned as int codes from RETURN_STATE or ERROR instead of COM
 * exceptions.
 */
using Elp.Defines;
using Elp.Log;
using Elp.Log.LogginFormat;
using Elp.Util;
using Microsoft.Office.Interop.Word;
using System;
using System.IO;
using System.Printing;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Elp.Config {
	namespace DirectPrint {
		internal class WordPrint : DirectPrintBase
		{
			/// <summary>
			/// Set by Initialize, and released and nulled by ShutDown or Dispose; Open and Print
			/// return ERROR_OFFICEFILE_API while it is null.
			/// </summary>
			public Microsoft.Office.Interop.Word.Application WordObj { get; private set; }
			public Documents DocumentsObj { get; private set; }
			public Document DocumentObj { get; private set; }

			public WordPrint(MainModel mainModel) : base(mainModel)
			{

			}

			/// <summary>
			/// Returns the API error without touching COM when the Word.Application ProgID is not
			/// registered. Otherwise it creates the instance from the fixed class id. A
			/// COMException during creation or setup calls ShutDown, which quits and releases a
			/// partly created instance before the error code is returned.
			/// </summary>
			public override int Initialize()
			{
				try
				{
					if (!IsInstalled())
					{
						return (int)RETURN_STATE.RETUNR_STATE_API_ERROR;
					}

					Type type = Type.GetTypeFromCLSID(new Guid("{000209FF-0000-0000-C000-000000000046}"));
					this.WordObj = (Microsoft.Office.Interop.Word.Application)Activator.CreateInstance(type);
					// The window is visible but minimised, and alerts are turned off so Word
					// prompts do not stop the later open and print calls.
					this.WordObj.Visible = true;
					this.WordObj.WindowState = WdWindowState.wdWindowStateMinimize;
					this.WordObj.DisplayAlerts = WdAlertLevel.wdAlertsNone;
				}
				catch (COMException ex)
				{
					ShutDown();
					return (int)ERROR.ERROR_OFFICEFILE_API;
				}

				return (int)RETURN_STATE.RETUNR_STATE_SUCCESS;
			}

			/// <summary>
			/// Quit errors are swallowed so that the reference is still released and nulled. The
			/// method always reports success.
			/// </summary>
			public override int ShutDown()
			{
				if (this.WordObj != null)
				{
					try
					{
						// Type.Missing for each optional Quit argument lets Word apply its
						// defaults.
						object o1 = System.Type.Missing;
						object o2 = System.Type.Missing;
						object o3 = System.Type.Missing;
						this.WordObj.Quit(ref o1, ref o2, ref o3);
					}
					catch (COMException ex)
					{
					}

					Marshal.ReleaseComObject(this.WordObj);
					this.WordObj = null;
				}

				return (int)RETURN_STATE.RETUNR_STATE_SUCCESS;
			}

			/// <summary>
			/// filePath is cleared first and set only after a successful open, so GetDocumentName
			/// returns null after a failed open. File existence is checked before WordObj, so a
			/// missing file reports ERROR_OPEN_FILE even when Word was never started.
			/// </summary>
			public override int Open(string wdFile)
			{
				filePath = null;

				try
				{
					if (!File.Exists(wdFile))
					{
						return (int)Elp.Defines.ERROR.ERROR_OPEN_FILE;
					}

					if (this.WordObj == null)
					{
						return (int)Elp.Defines.ERROR.ERROR_OFFICEFILE_API;
					}

					this.DocumentsObj = this.WordObj.Documents;

					object fileObj = wdFile;
					object notUseObj = System.Type.Missing;
					// Only the read-only flag is given a value; every other Open argument is
					// Type.Missing, so Word uses its default.
					object readOnlyObj = true;
					object confirmConversionsObj = System.Type.Missing;
					object passwordObj = System.Type.Missing;
					object addToRecentFileObj = System.Type.Missing;
					object passwordTemplateObj = System.Type.Missing;
					object revertObj = System.Type.Missing;
					object writePasswordObj = System.Type.Missing;
					object excludeFormatObj = System.Type.Missing;
					object encodingObj = System.Type.Missing;
					object visibleObj = System.Type.Missing;
					object openAndRepairObj = System.Type.Missing;
					object docIndexObj = System.Type.Missing;
					object attendRecentFilesObj = System.Type.Missing;

					this.DocumentObj = DocumentsObj.Open(ref fileObj,
						ref notUseObj, ref readOnlyObj, ref confirmConversionsObj,
						ref passwordObj, ref addToRecentFileObj, ref passwordTemplateObj,
						ref revertObj, ref writePasswordObj, ref excludeFormatObj,
						ref encodingObj, ref visibleObj, ref openAndRepairObj,
						ref docIndexObj, ref attendRecentFilesObj);

					filePath = wdFile;
				}
				catch (COMException ex)
				{
					// Close releases whichever document handles were acquired before the failure.
					Close();
					return (int)ERROR.ERROR_OFFICEFILE_API;
				}

				return (int)RETURN_STATE.RETUNR_STATE_SUCCESS;
			}

			public override int Print()
			{
				Elp.Log.Logger.InitLine = "\r\n";
				PrintQueue virtualPrinter = null;
				PrintTicket virtualdefaultPrintTicket = null;

				try
				{
					if (Logger.EnableTraceLog)
					{
						var printLog = new TextLoggingFormat();
						Log.Logger.WriteLine(printLog.FuncStartFormat("Word Direct Start"));
					}

					if (this.WordObj == null)
					{
						return (int)ERROR.ERROR_OFFICEFILE_API;
					}

					NotifyPrintProgress(0, 0);

					Document dc = this.WordObj.ActiveDocument;
					PageSetup pageSetup = dc.PageSetup;

					// Only a custom paper size changes the virtual printer. The page size is
					// converted from points to millimetres, scaled by THOUSAND, truncated to int
					// and committed as the printer's user ticket. The previous ticket is kept in
					// virtualdefaultPrintTicket so that finally can restore it.
					if (pageSetup.PaperSize == WdPaperSize.wdPaperCustom)
					{
						float pageWidth = WordObj.PointsToMillimeters(pageSetup.PageWidth);
						float pageHeight = WordObj.PointsToMillimeters(pageSetup.PageHeight);

						int mmWidth = (int)(pageWidth * THOUSAND);
						int mmHeight = (int)(pageHeight * THOUSAND);

						virtualPrinter = GetVirtualDriverQueue();
						virtualdefaultPrintTicket = virtualPrinter.UserPrintTicket;
						PrintTicket ticket = CreatePrintTicketForCustomMediaSize(virtualdefaultPrintTicket, mmWidth, mmHeight);

						virtualPrinter.UserPrintTicket = ticket;
						virtualPrinter.Commit();
					}
					

					// Makes the virtual driver Word's active printer without setting it as the
					// system default printer.
					WordObj.WordBasic.FilePrintSetup(Printer:VirtualDriverFriendlyName, DoNotSetAsSysDefault:1);

					string printFile = GetPrintFileNameOfDirectPrint(false);

					// Cancellation is checked after printer setup but before PrintOut. Returning
					// here still runs finally, which restores the ticket and writes the end log
					// line.
					if (mainModel.IsOpenFileCancel)
					{
						if (Logger.EnableTraceLog)
						{
							  Log.Logger.WriteLine(Logger.InitLine + "Canceled");
						}

						return (int)ERROR.ERROR_CANCELED;
					}

					// With Background false, PrintOut returns only after Word has finished the
					// job, so the logging and ticket restore below happen afterwards.
					// OutputFileName sends the output to the name from
					// GetPrintFileNameOfDirectPrint.
					WordObj.Application.PrintOut(
						Background: false,
						Append: System.Type.Missing,
						PageRange: System.Type.Missing,
						OutputFileName: printFile,
						From: System.Type.Missing,
						To: System.Type.Missing,
						Item: System.Type.Missing,
						Copies: 1,
						Pages: System.Type.Missing,
						PageType: System.Type.Missing,
						PrintToFile: System.Type.Missing,
						Collate: System.Type.Missing,
						ActivePrinterMacGX: System.Type.Missing,
						ManualDuplexPrint: System.Type.Missing,
						PrintZoomColumn: System.Type.Missing,
						PrintZoomRow: System.Type.Missing,
						PrintZoomPaperWidth: System.Type.Missing,
						PrintZoomPaperHeight: System.Type.Missing);

					Elp.Log.Logger.InitLine = null;

					if (Logger.EnableTraceLog)
					{
						var pringLog = new TextLoggingFormat();
						try
						{
							// Any exception while reading or logging page details is swallowed, so
							// a logging failure does not change the returned code.
							int pages = (int)dc.Content.get_Information(WdInformation.wdNumberOfPagesInDocument);
							Log.Logger.WriteLine(pringLog.DetailsFormat("Page", pages.ToString()));

							// When PageWidth equals this exact value, the width is logged as
							// Undefine instead of being converted.
							if (pageSetup.PageWidth == 9.999999E+06f)
							{
								Log.Logger.WriteLine(pringLog.DetailsFormat("PageWidth(cm)", "Undefine"));
							}
							else
							{
								// Millimetres divided by 10 gives centimetres. For example, 595.3
								// points is about 210 mm and is logged as 21.
								float width = (float)(WordObj.PointsToMillimeters(pageSetup.PageWidth) / 10f);
								Log.Logger.WriteLine(pringLog.DetailsFormat("PageWidth(cm)", width.ToString()));
							}

							if (pageSetup.PageHeight == 9.999999E+06f)
							{
								Log.Logger.WriteLine(pringLog.DetailsFormat("PageHeight(cm)", "Undefine"));
							}
							else
							{
								float height = (float)(WordObj.PointsToMillimeters(pageSetup.PageHeight) / 10f);
								Log.Logger.WriteLine(pringLog.DetailsFormat("PageHeight(cm)", height.ToString()));
							}
						}
						catch
						{
						}
					}
				}
				catch (COMException ex)
				{
					// Only COM failures are mapped to a code; other exceptions propagate after
					// finally has run.
					return (int)ERROR.ERROR_OFFICEFILE_API;
				}
				finally
				{
					Elp.Log.Logger.InitLine = null;

					// Restores the original ticket only when one was swapped in. Restore errors
					// are ignored so that they cannot replace the method's outcome.
					if (virtualPrinter != null && virtualdefaultPrintTicket != null)
					{
						try
						{
							virtualPrinter.UserPrintTicket = virtualdefaultPrintTicket;
							virtualPrinter.Commit();
						}
						catch (Exception)
						{

						}
					}

					if (Logger.EnableTraceLog)
					{
						var printLog = new TextLoggingFormat();
						Log.Logger.WriteLine(printLog.FuncEndFormat("Word Direct End"));
					}
				}

				return (int)RETURN_STATE.RETUNR_STATE_SUCCESS;
			}

			/// <summary>
			/// Closes the document without saving and releases DocumentObj and then DocumentsObj.
			/// WordObj stays alive for ShutDown.
			/// </summary>
			public override void Close()
			{
				if (this.DocumentObj != null)
				{
					try
					{
						object saveChangesObj = false;
						object originalFormatObj = Missing.Value;
						object routeDocumentObj = Missing.Value;
						this.DocumentObj.Close(ref saveChangesObj, ref originalFormatObj, ref routeDocumentObj);
					}
					catch (COMException ex)
					{
					}

					Marshal.ReleaseComObject(this.DocumentObj);
					this.DocumentObj = null;
				}

				if (this.DocumentsObj != null)
				{
					Marshal.ReleaseComObject(this.DocumentsObj);
					this.DocumentsObj = null;
				}
			}

			private bool IsInstalled()
			{
				// With false as the second argument, GetTypeFromProgID returns null instead of
				// throwing when the ProgID is missing.
				Type type = Type.GetTypeFromProgID("Word.Application", false);
				if (type != null)
				{
					return true;
				}

				return false;
			}

			/// <summary>
			/// Full teardown: closes the document without saving, releases the document, the
			/// collection and the application in that order, and then forces a garbage collection.
			/// </summary>
			private void Dispose()
			{
				object saveChangesObj;
				object originalFormatObj;
				object routeDocumentObj;

				if (this.DocumentObj != null)
				{
					try
					{
						saveChangesObj = false;
						originalFormatObj = Missing.Value;
						routeDocumentObj = Missing.Value;
						this.DocumentObj.Close(ref saveChangesObj, ref originalFormatObj, ref routeDocumentObj);
					}
					catch (COMException ex)
					{
					}

					Marshal.ReleaseComObject(this.DocumentObj);
					this.DocumentObj = null;
				}

				if (this.DocumentsObj != null)
				{
					Marshal.ReleaseComObject(this.DocumentsObj);
					this.DocumentsObj = null;
				}

				if (this.WordObj != null)
				{
					try
					{
						// All three Quit arguments are Type.Missing here, whatever the reused
						// variable names suggest.
						routeDocumentObj = Missing.Value;
						originalFormatObj = Missing.Value;
						saveChangesObj = Missing.Value;
						this.WordObj.Quit(ref routeDocumentObj, ref originalFormatObj, ref saveChangesObj);
					}
					catch (COMException ex)
					{
					}

					Marshal.ReleaseComObject(this.WordObj);
					this.WordObj = null;
				}

				GC.Collect();
			}

			protected override string GetApplicationID()
			{
				return "OF";
			}

			/// <summary>
			/// Uses the file name without its directory, so C:\docs\report.docx gives WORD_PREFIX
			/// followed by report.docx. Returns null when no open has succeeded.
			/// </summary>
			public override string GetDocumentName()
			{
				if (filePath != null)
				{
					return OfficeFileNamePrefix.WORD_PREFIX + Path.GetFileName(filePath);
				}
				return null;
			}

			public override string GetDocumentSize()
			{
				return null;
			}

			public override int GetPageNum()
			{
				return 0;
			}

			public override int GetResolution()
			{
				return 0;
			}
		}
	}
}
