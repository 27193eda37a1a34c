/*
 * Runs a mail work-order service, either hosted by Topshelf as a Windows service or from a
 * console, with one worker thread that loops until the named stop event is signalled. Initialize
 * reads and clamps app settings, claims a per-engine single-instance event, and prepares the
 * MAIL_WO folder and MAIL.xml before either entry point starts the worker. Each pass of
 * ServiceMainProc loads or watches MAIL.xml, checks resource use, and polls the configured
 * inboxes. ReadEWSMail, ReadMAPIMail and ReadInternetMail pass every message through
 * ProcessMessage and write the collected ones out as a .WM file. The pass then sends queued .WO
 * requests oldest first over SMTP, EWS or MAPI with retries and fallbacks, writes a .WR response
 * beside each request, and moves failures to FAILED_TO_SEND for later resends. All shared state
 * lives in GlobalVariables, and g_eventStopInternal tells Stop when the worker has finished.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;

using log4net;

using Topshelf;

using AAMCommon;
using DrareVel;
using AAMWO;
using ArgentMail;

namespace NORLATOR
{
	/// <summary>
	/// Holds the entry points and worker routines as static members, except Start and Stop, which
	/// Topshelf or RunACL call on a MyService instance.
	/// </summary>
	class MyService
	{
		/// <summary>
		/// Worker thread body, started by Start with the HostControl as its argument, which is null
		/// in console mode. Each pass waits g_iLoopInterval seconds on g_eventStop and runs only if
		/// that wait times out. An exception escaping a pass ends the loop for good; it is logged
		/// as fatal, and the finally block then hands over to the host.
		/// </summary>
		static void ServiceMainProc(object hc)
		{
			HostControl hostControl = hc as HostControl;
			// Cleared at start so Stop waits for this run's end. The finally block sets it again
			// however the thread leaves.
			GlobalVariables.g_eventStopInternal.Reset();

			try
			{
				// All three timers start when the thread starts, so the first config-change check,
				// resource check and inbox poll each wait a full interval. MAIL.xml itself is read
				// on the first pass, because g_MailConfigXmlInfo is still null then.
				DateTime dtLastReadConfig = DateTime.Now;
				DateTime dtLastPolled = DateTime.Now;
				DateTime dtLastChecked = DateTime.Now;

				Process parentProcess = null;
				// Only in console mode is the launching process looked up, once. If it is found, a
				// later pass that sees it has exited signals shutdown and breaks out. If it is not
				// found, that check is skipped for the whole run.
				if (GlobalVariables.g_bRunACL)
				{
					parentProcess = Utilities.GetParentProcess();
					if (parentProcess == null)
					{
						log.Warn("Failed to find Parent Process");
					}
					else
					{
						log.InfoFormat("Watching Parent Process Id: {0}", parentProcess.Id);
					}
				}

				// Starts at thread start, so FAILED_TO_SEND is first scanned only after
				// g_BadMailRetryMinutes have passed, e.g. after 5 minutes with the default.
				DateTime dtBadMailCheck = DateTime.Now;

				// Background worker thread
				while (!GlobalVariables.g_eventStop.WaitOne(GlobalVariables.g_iLoopInterval * 1000))
				{
					// if running from a command line, test if parent process is still alive
					if (parentProcess != null && parentProcess.HasExited)
					{
						log.Warn("Parent controlling process has terminated. Exiting process");
						GlobalVariables.SignalShutDown();
						break;
					}

					DateTime dtNow;
					TimeSpan tsDiff;

					// Refresh Mail configuration if needed
					bool bReadMailConfigXml = false;
					// A null file info means MAIL.xml has never been read successfully, for
					// example because the file was missing. A read is then attempted on every pass
					// until one succeeds.
					if (GlobalVariables.g_MailConfigXmlInfo == null)
					{
						bReadMailConfigXml = true;
					}
					else
					{
						tsDiff = DateTime.Now - dtLastReadConfig;
						if (tsDiff.TotalSeconds > 30)	// check at most every 30 seconds
						{
							// Compares the file's current info with the info captured at the last
							// successful read. A difference leads to a recycle below, not to an
							// in-place reload.
							MyFileInfo info = MyFileInfo.GetFileInfo(GlobalVariables.g_MailConfigXml);
							if (MyFileInfo.IsFileChanged(info, GlobalVariables.g_MailConfigXmlInfo, false))
							{
								bReadMailConfigXml = true;
							}
						}
					}

					if (bReadMailConfigXml)
					{
						// Only the first successful load logs a summary of which send and receive
						// channels are in use. Every later change takes the else branch.
						if (GlobalVariables.g_MailConfigXmlInfo == null)
						{
							ReadMailConfigXml();
							dtLastReadConfig = DateTime.Now;

							// This is not true when g_MailConfig is null or no channel is set up.
							// The pass still goes on to the resource check and then to the
							// 10-second idle wait further down.
							if (GlobalVariables.g_MailConfig?.IsConfigured != true)
							{
								log.Warn("None of SMTP, EWS and MAPI has been configured. No Email requests will be handled");
							}
							else
							{
								if (GlobalVariables.g_MailConfig?.internet_send_configuration?.IsConfigured == true)
								{
									log.Info(Utilities.PairValues("SMTP Mail", GlobalVariables.g_MailConfig?.internet_send_configuration?.Host));
								}
								else
								{
									log.Info(Utilities.PairValues("SMTP Mail", "Not Used"));
								}

								// Only the receive host is logged, labelled IMAP or POP3 according
								// to Type.
								if (GlobalVariables.g_MailConfig?.internet_receive_configuration?.IsValid == true)
								{
									if (GlobalVariables.g_MailConfig.internet_receive_configuration.Type == InternetReceiveMailConfig.InternetReceiveMailType.IMAP)
									{
										log.Info(Utilities.PairValues("IMAP", GlobalVariables.g_MailConfig.internet_receive_configuration.Host));
									}
									else
									{
										log.Info(Utilities.PairValues("POP3", GlobalVariables.g_MailConfig.internet_receive_configuration.Host));
									}
								}
								else
								{
									log.Info(Utilities.PairValues("POP3/IMAP", "Not Used"));
								}

								if (GlobalVariables.g_MailConfig?.ews_configuration?.IsConfigured == true)
								{
									log.Info(Utilities.PairValues("EWS Logon", GlobalVariables.g_MailConfig?.ews_configuration?.ExchangeLogon));
									if (GlobalVariables.g_MailConfig.ews_configuration.IsConfigured && GlobalVariables.g_MailConfig.ews_configuration.UseOAuth)
									{
										string reason = string.Empty;
										// Fetches and caches an OAuth token at load time. A
										// failure is only logged, and the read and send paths ask
										// GetEWSToken again when they need a token.
										if (!GetEWSToken(ref reason))
										{
											log.InfoFormat("Failed to acquire EWS token. Error: {0}", reason);
										}
									}
								}
								else
								{
									log.Info(Utilities.PairValues("EWS Mail", "Not Used"));
								}

								if (GlobalVariables.g_MailConfig?.mapi_configuration?.IsConfigured == true)
								{
									log.Info(Utilities.PairValues("MAPI Profile", GlobalVariables.g_MailConfig?.mapi_configuration?.Profile));
								}
								else
								{
									log.Info(Utilities.PairValues("MAPI Mail", "Not Used"));
								}

								// A null poll interval turns inbox reading off completely, and
								// only the .WO send queues are processed.
								if (GlobalVariables.g_iPollInterval == null)
								{
									log.Info(Utilities.PairValues("Poll Inbox Interval", "Disabled"));
								}
								else
								{
									log.Info(Utilities.PairValues("Poll Inbox Interval", string.Format("{0:n0} seconds", GlobalVariables.g_iPollInterval)));
								}
							}
						}
						else  // config has changed
						{
							// A changed MAIL.xml is never reloaded in place. The service signals
							// shutdown, and the finally block asks the host to stop unless Stop
							// has already set g_bNormalShutdown. continue skips the rest of this
							// pass.
							log.Warn("Mail configuration has been changed. Service will be recycled");
							GlobalVariables.SignalShutDown();
							continue;
						}
					}

					// Resource check
					tsDiff = DateTime.Now.Subtract(dtLastChecked);
					// Runs at most once a minute. When CheckMemoryHandleUsage returns true the
					// service shuts down the same way as on a config change, yet the rest of this
					// pass still runs.
					if (tsDiff.TotalMinutes >= 1)
					{
						if (GlobalVariables.g_ResourceLimit.CheckMemoryHandleUsage(out _, out _))
						{
							GlobalVariables.SignalShutDown();
						}
						dtLastChecked = DateTime.Now;
					}

					if (GlobalVariables.g_MailConfig?.IsConfigured != true)
					{
						// With no configured channel nothing is read or sent. This extra 10-second
						// wait on the stop event keeps the idle loop slow while still waking at
						// once on shutdown.
						GlobalVariables.g_eventStop.WaitOne(10000);
					}
					else
					{
						dtNow = DateTime.Now;

						// Read from inboxes if needed
						if (GlobalVariables.g_iPollInterval != null && (dtNow - dtLastPolled).TotalSeconds >= GlobalVariables.g_iPollInterval.Value)
						{
							// The poll time is recorded before reading, so a slow read counts
							// toward the next interval. For example, with a 60-second interval and
							// a 20-second read, the next poll becomes due about 40 seconds after
							// the read ends.
							dtLastPolled = dtNow;
							if (GlobalVariables.g_MailConfig?.ews_configuration?.IsConfigured == true)
							{
								// Receive EWS Mail
								if (GlobalVariables.g_MailConfig?.ews_configuration?.Mailbox != "Not Used")
								{
									// Setting Mailbox to "Not Used" turns EWS reading off while
									// leaving EWS sending available.
									ReadEWSMail();
								}
							}

							if (GlobalVariables.g_MailConfig?.mapi_configuration?.IsConfigured == true)
							{
								// Receive MAPI Mail
								if (GlobalVariables.g_MailConfig?.mapi_configuration?.ReadProfile != "Not Used")
								{
									// Setting ReadProfile to "Not Used" turns MAPI reading off
									// while leaving MAPI sending available.
									ReadMAPIMail();
								}
							}

							// Internet receive uses its own IsValid check and has no "Not Used"
							// value.
							if (GlobalVariables.g_MailConfig?.internet_receive_configuration?.IsValid == true)
							{
								// Receive Internet Mail
								ReadInternetMail();
							}
						}

						// Read and Process files in MAIL_WO folder(s)
						bool bExitLoop = false;
						// Three-state result for the pass. It stays null until a request is
						// handled and becomes true once any request is sent. It becomes false only
						// while no request has succeeded.
						bool? bResult = null;
						// Each subfolder of MAIL_WO is a queue. FAILED_TO_SEND is matched ignoring
						// case, removed, and added back last, so new requests in the other folders
						// are handled before resends within the 5-minute work limit.
						List<string> arrInsFiles = Directory.GetDirectories(GlobalVariables.g_WOInputPath).ToList();
						if (arrInsFiles.RemoveAll(m => string.Compare(Path.GetFileName(m), "FAILED_TO_SEND", true) == 0) > 0)
						{
							arrInsFiles.Add(Path.Combine(GlobalVariables.g_WOInputPath, "FAILED_TO_SEND"));
						}

						foreach (string strInputFolder in arrInsFiles)
						{
							if (bExitLoop)
								break;

							// The folder list is taken once per pass, so a folder removed since
							// then is skipped.
							if (Directory.Exists(strInputFolder))
							{
								bool bCheckBadMail = (string.Compare(Path.GetFileName(strInputFolder), "FAILED_TO_SEND", true) == 0);
								if (bCheckBadMail)
								{
									tsDiff = DateTime.Now.Subtract(dtBadMailCheck);
									// Bad mail is rescanned at most once every
									// g_BadMailRetryMinutes. The timestamp is renewed only when
									// the folder is actually scanned.
									if (tsDiff.TotalMinutes < GlobalVariables.g_BadMailRetryMinutes)
									{
										continue;
									}

									dtBadMailCheck = DateTime.Now;
								}

								DirectoryInfo diIns = new DirectoryInfo(strInputFolder);
								List<FileSystemInfo> arrFiles = new List<FileSystemInfo>();
								try
								{
									foreach (FileSystemInfo insFile in diIns.GetFileSystemInfos("*.WO"))
									{
										// Keeps only entries whose extension is exactly .WO,
										// ignoring case, as a check on top of the search pattern.
										// A listing error skips this folder for this pass only.
										if (string.Compare(Path.GetExtension(insFile.FullName), ".WO", true) == 0)
										{
											arrFiles.Add(insFile);
										}
									}
								}
								catch (Exception excp)
								{
									log.WarnFormat("Could not read files in folder: {0} ({1})", strInputFolder, excp.Message);
									continue;
								}

								// Monitor owner folder queue length
								if (arrFiles.Count > GlobalVariables.g_iLongQueueLimit)
								{
									// g_eventLongQueue is a named manual-reset event, so other
									// processes can open it. WaitOne(0) only tests its state, and
									// a warning is logged only when the state flips. Each folder
									// is judged by its own count, so the flag follows the most
									// recently scanned folder.
									if (!GlobalVariables.g_eventLongQueue.WaitOne(0))
									{
										GlobalVariables.g_eventLongQueue.Set();
										log.WarnFormat("Too many Email requests in the queue. Queue length = {0} (> {1})", arrFiles.Count, GlobalVariables.g_iLongQueueLimit);
									}
								}
								else
								{
									if (GlobalVariables.g_eventLongQueue.WaitOne(0))
									{
										GlobalVariables.g_eventLongQueue.Reset();
										log.WarnFormat("Email Queue length is reduced under threashold ({0} < {1})", arrFiles.Count, GlobalVariables.g_iLongQueueLimit);
									}
								}

								if (arrFiles.Count > 0)
								{
									// Sorted by creation time, oldest first, so requests are sent
									// in the order their files were created.
									var arrSortedFiles = from insFile in arrFiles orderby insFile.CreationTime select insFile;
									DateTime dtStartWork = DateTime.Now;		// the work time for bad mail queue polling does not account for read and generate time
									foreach (FileSystemInfo insFile in arrSortedFiles)
									{
										string strWOFile = insFile.FullName;
										bool bShouldDelete = false;

										if (bCheckBadMail)
										{
											// In FAILED_TO_SEND, a file older than
											// g_BadMailRetainHours (24 hours by default) is
											// deleted without another attempt. If the delete
											// throws, the file is skipped and checked again at the
											// next scan.
											tsDiff = DateTime.Now.Subtract(insFile.CreationTime);
											if (tsDiff.TotalHours >= GlobalVariables.g_BadMailRetainHours) // delete it
											{
												try
												{
													File.Delete(strWOFile);
													log.WarnFormat("*** DISCARDED BAD MAIL: {0} (Created: {1})", insFile.Name, insFile.CreationTime.ToString("yyyy-MM-dd HH:mm:ss"));
													continue;
												}
												catch
												{
													continue;
												}
											}
										}

										// read the worker order
										List<MailWOReq> arrOrder;
										// A file that cannot be parsed is renamed with a .BAD
										// suffix so it no longer matches .WO. If the rename fails
										// it is deleted instead, and errors from both steps are
										// ignored.
										if (!ReadOneMailReqWO(strWOFile, out arrOrder))
										{
											log.ErrorFormat("Failed to read Email WO: {0}", strWOFile);
											try
											{
												File.Move(strWOFile, strWOFile + ".BAD");
											}
											catch
											{
												try
												{
													File.Delete(strWOFile);
												}
												catch
												{
												}
											}

											bShouldDelete = false;  // already moved or deleted

											// Limit to work at most 5 minutes
											tsDiff = DateTime.Now - dtStartWork;
											// The 5-minute work limit also counts time spent on
											// unreadable files.
											if (tsDiff.TotalMinutes > 5)
											{
												bExitLoop = true;
												break;
											}
											continue;
										}

										// Collects one result per request that wants a response.
										// It is written out as the .WR file after every request in
										// this file has been handled.
										AAMWorkOrder workOrderResponse = new AAMWorkOrder()
										{
											Vendor = GlobalVariables.ProductName
										};

										foreach (MailWOReq mailReq in arrOrder)
										{
											MailWORes mailRes = new MailWORes();
											mailRes.Uuid = mailReq.Uuid;
											string strReason = string.Empty;
											bool bSuccess = false;

											List<MailType> arrMailMethods = new List<MailType>();
											// AUTO builds an ordered fallback list from MAIL.xml,
											// under the same lock ReadMailConfigXml uses when it
											// replaces g_ProtocolOrders. Entries whose channel is
											// not configured are dropped: for example, the order
											// SMTP, EWS with only EWS configured gives just EWS.
											// If no entry remains, no attempt is made and the
											// request counts as failed with an empty reason.
											if (mailReq.Type == MailType.AUTO)
											{
												// use the protocol order in the configuration file
												lock (GlobalVariables.g_lckProtocolOrders)
												{
													if (GlobalVariables.g_ProtocolOrders?.Length > 0)
													{
														foreach (MailType nProtocol in GlobalVariables.g_ProtocolOrders)
														{
															switch (nProtocol)
															{
																case MailType.SMTP:
																	if (GlobalVariables.g_MailConfig?.internet_send_configuration?.IsConfigured == true)
																	{
																		arrMailMethods.Add(MailType.SMTP);
																	}

																	break;

																case MailType.EWS:
																	if (GlobalVariables.g_MailConfig?.ews_configuration?.IsConfigured == true)
																	{
																		arrMailMethods.Add(MailType.EWS);
																	}

																	break;

																case MailType.MAPI:
																	if (GlobalVariables.g_MailConfig?.mapi_configuration?.IsConfigured == true)
																	{
																		arrMailMethods.Add(MailType.MAPI);
																	}

																	break;

																default:
																	break;
															}
														}
													}
													else
													{
														// use SMTP by default
														if (GlobalVariables.g_MailConfig?.internet_send_configuration?.IsConfigured == true)
														{
															// Without a configured order, only the first
															// configured channel is used, checked in the order
															// SMTP, EWS, MAPI, and there is no fallback to the
															// others.
															arrMailMethods.Add(MailType.SMTP);
														}
														else if (GlobalVariables.g_MailConfig?.ews_configuration?.IsConfigured == true)
														{
															arrMailMethods.Add(MailType.EWS);
														}
														else if (GlobalVariables.g_MailConfig?.mapi_configuration?.IsConfigured == true)
														{
															arrMailMethods.Add(MailType.MAPI);
														}
														else
														{
															// use default SMTP to log error message
															arrMailMethods.Add(MailType.SMTP);
														}
													}
												}
											}
											else
											{
												// An explicit type is used on its own even if that
												// channel is not configured. The send method then
												// returns false with a "not configured" reason, and
												// any type other than EWS or MAPI goes to SMTP.
												arrMailMethods.Add(mailReq.Type);
											}

											string strMethods = string.Empty;
											for (int iProtocol = 0; iProtocol < arrMailMethods.Count; iProtocol++)
											{
												MailType nProtocol = arrMailMethods[iProtocol];
												// strMethods names only the channel being tried, so
												// the logs and the response comment show the last
												// channel attempted.
												strMethods = nProtocol.GetEnumDescription();
												// Each channel gets g_iSendRetry + 1 attempts. For
												// example, send_retry 3 with retry_delay 30 allows
												// up to 4 tries, with three 30-second pauses, before
												// the next channel in the list is tried.
												for (int nRetry = 0; nRetry <= GlobalVariables.g_iSendRetry; nRetry++)
												{
													switch (nProtocol)
													{
														case MailType.EWS:
															bSuccess = SendEWSMail(mailReq, out strReason);
															break;
														case MailType.MAPI:
															bSuccess = SendMAPIMail(mailReq, out strReason);
															break;
														case MailType.SMTP:
														default:	// same as by default
															bSuccess = SendSmtpMail(mailReq, out strReason);
															break;
													}

													if (bSuccess)
													{
														if (bCheckBadMail)
														{
															log.InfoFormat("Sent *** DELAYED *** email message ({2}) to {0}: {1}", mailReq.Recipients, (String.IsNullOrEmpty(mailReq.Subject) ? mailReq.Message : mailReq.Subject), strMethods);
														}
														else
														{
															log.InfoFormat("Sent email message ({2}) to {0}: {1}", mailReq.Recipients, (String.IsNullOrEmpty(mailReq.Subject) ? mailReq.Message : mailReq.Subject), strMethods);
														}	
														break;
													}
													else
													{
														if (nRetry < GlobalVariables.g_iSendRetry)
														{
															// The pause waits on g_eventStop, so a shutdown ends
															// it early and drops the remaining retries on this
															// channel. The protocol loop below still moves on to
															// any later channel.
															if (GlobalVariables.g_eventStop.WaitOne(GlobalVariables.g_iSendDelay * 1000))
															{
																log.Error("Failed to send email message. No retry because service is shutting down");
																break;
															}
															else
															{
																log.WarnFormat("Failed to send email message ({0}). Reason: {1} Pause and retry...", strMethods, strReason);
															}
														}
														else
														{
															log.ErrorFormat("Failed to send email message ({0}). Reason: {1} Give up.", strMethods, strReason);
															break;
														}
													}
												}

												if (bSuccess)
												{
													break;
												}
												else
												{
													// This only logs the switch; the for loop itself
													// moves on to the next channel.
													if (arrMailMethods.Count > 1 && iProtocol < (arrMailMethods.Count - 1))
													{
														log.WarnFormat("*** {0} Failed. {1} will be used for next attempt", strMethods, arrMailMethods[iProtocol + 1].GetEnumDescription());
													}
												}
											}

											// log the result
											mailRes.bSuccess = bSuccess;
											// The comment text records the recipients and the
											// channel used. On failure it also records the last
											// reason returned by a send method.
											if (bSuccess)
											{
												mailRes.Comment = string.Format("Sent email message ({1}) to {0}", mailReq.Recipients, strMethods);
												bResult = true;
											}
											else
											{
												mailRes.Comment = string.Format("Failed to send email message ({2}) to {0}. Error: {1}", mailReq.Recipients, strReason, strMethods);
												if (bResult == null)
												{
													bResult = false;
												}
											}

											// the following members are not used for response
											mailRes.AlertName = mailReq.AlertName;
											mailRes.RelatorName = mailReq.RelatorName;
											mailRes.EventUUID = mailReq.EventUUID;
											mailRes.InstanceUUID = mailReq.InstanceUUID;
											mailRes.bEscalation = mailReq.bEscalation;
											mailRes.Recipients = mailReq.Recipients;

											// Requests flagged bNoResponseRequired are still sent,
											// but they add no entry to the .WR file.
											if (!mailReq.bNoResponseRequired)
											{
												workOrderResponse.Collection.Add(mailRes);
											}

											// Success marks the file for deletion. A failure
											// inside FAILED_TO_SEND leaves the file for the next
											// bad-mail scan. A failure anywhere else moves the
											// file into FAILED_TO_SEND under the same name,
											// creating that folder first if needed; if the move
											// throws, the file is marked for deletion instead.
											if (bSuccess)
											{
												bShouldDelete = true;
											}
											else
											{
												if (bCheckBadMail)
												{
													bShouldDelete = false;
												}
												else
												{
													try
													{
														string strBadLocation = Path.Combine(GlobalVariables.g_WOInputPath, "FAILED_TO_SEND");
														if (!Directory.Exists(strBadLocation))
														{
															Directory.CreateDirectory(strBadLocation);
														}

														string strDest = Path.Combine(strBadLocation, insFile.Name);
														File.Move(strWOFile, strDest);
														bShouldDelete = false;
													}
													catch (Exception)
													{
														log.ErrorFormat("Failed to move WO to FAILED_TO_SEND folder ({0})", insFile.Name);
														bShouldDelete = true;
													}
												}
											}
										}

										// delete the file
										if (bShouldDelete)
										{
											try
											{
												File.Delete(strWOFile);
											}
											catch (Exception excp)
											{
												log.ErrorFormat("Failed to delete WO: {0} ({1})", strWOFile, excp.Message);
											}
										}

										// create response WO if needed
										if (!bCheckBadMail)
										{
											// Responses are written only for files from normal
											// folders, never for resends out of FAILED_TO_SEND.
											// The .WR file takes the request's base name in the
											// same folder, e.g. A.WO gives A.WR.
											if (workOrderResponse.Collection.Count > 0)
											{
												string strFilePath = Path.GetDirectoryName(strWOFile) + "\\" + Path.GetFileNameWithoutExtension(strWOFile) + ".WR";
												string strWoError;
												if (!workOrderResponse.WriteWO(strFilePath, true, out strWoError))
												{
													log.ErrorFormat("Failed to write out response WO: {0}\r\n{1}", strFilePath, strWoError);
												}
											}
										}

										// Limit to work at most 5 minutes
										tsDiff = DateTime.Now - dtStartWork;
										// Checked after each file, so a pass can exceed 5 minutes
										// by up to one file's sending time. Files left unprocessed
										// wait for the next pass.
										if (tsDiff.TotalMinutes > 5)
										{
											bExitLoop = true;		// break out the outer loop too
											break;					// break out the current loop
										}
									}
								}
							}
						}
					}
				}

				// Reached when the stop event ends the loop or a break leaves it; the finally
				// block still runs.
				return;

			}
			catch (Exception excp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, excp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", excp.StackTrace);
			}
			finally
			{
				// Tells Stop that the worker has ended. If the loop ended for any reason other
				// than Stop, such as the parent exiting, a config change, the resource limit or an
				// exception, the host is asked to stop. In console mode hostControl is null, so
				// nothing more happens here.
				GlobalVariables.g_eventStopInternal.Set();
				if (!GlobalVariables.g_bNormalShutdown)
				{
					if (hostControl != null)
					{
						hostControl.Stop();
					}
				}
			}
		}

		/// <summary>
		/// Downloads new Exchange messages through EWSMail, with ProcessMessage as the per-message
		/// callback, and writes the collected messages as one .WM work order into this engine's
		/// MAIL_WO subfolder. Returns the ListMessage result, or false when no token can be
		/// obtained or an exception is caught.
		/// </summary>
		private static bool ReadEWSMail()
		{
			try
			{
				EWSMail ewsMail = new EWSMail(GlobalVariables.g_ExchangeVersion, GlobalVariables.g_MailConfig.ews_configuration.ExchangeLogon);
				// The ExchangeUrl value msgraph, in any case, selects app credentials. These are
				// the application and tenant ids plus the certificate thumbprint if one is set,
				// otherwise the client secret, each passed through EncryptOrDecryptPassword keyed
				// by ExchangeLogon.
				if (GlobalVariables.g_MailConfig.ews_configuration.ExchangeUrl?.ToLower() == "msgraph")
				{
					ewsMail.appId = GlobalVariables.g_MailConfig.ews_configuration.appId;
					ewsMail.tenantId = GlobalVariables.g_MailConfig.ews_configuration.tenantId;
					if (!String.IsNullOrEmpty(GlobalVariables.g_MailConfig.ews_configuration.certificate_thumbprint))
					{
						ewsMail.certificate_thumbprint = Utilities.EncryptOrDecryptPassword(GlobalVariables.g_MailConfig.ews_configuration.ExchangeLogon, GlobalVariables.g_MailConfig.ews_configuration.certificate_thumbprint, false);
					}
					else
					{
						ewsMail.clientSecret = Utilities.EncryptOrDecryptPassword(GlobalVariables.g_MailConfig.ews_configuration.ExchangeLogon, GlobalVariables.g_MailConfig.ews_configuration.clientSecret, false);
					}
				}
				else
				{
					// Any other URL uses either the cached OAuth token from GetEWSToken or the
					// stored password, passed through EncryptOrDecryptPassword keyed by
					// ExchangeLogon.
					if (GlobalVariables.g_MailConfig.ews_configuration.UseOAuth)
					{
						string reason = string.Empty;
						if (!GetEWSToken(ref reason))
						{
							log.ErrorFormat("Failed to read EWS messages. Error: Could not get EWS access Token {0}", reason);
							return false;
						}
						ewsMail.EWSAccessToken = GlobalVariables.g_EWSAccessToken;
					}
					else
					{
						ewsMail.ExchangePassword = Utilities.EncryptOrDecryptPassword(GlobalVariables.g_MailConfig.ews_configuration.ExchangeLogon, GlobalVariables.g_MailConfig.ews_configuration.ExchangePassword, false);
					}
				}

				ewsMail.SetExchangeUrl(GlobalVariables.g_MailConfig.ews_configuration.ExchangeUrl);
				ewsMail.IgnoreExpiredCertificate = GlobalVariables.g_bExchangeAcceptExpiredCertificate;
				List<MailWOMessage> listEWSMessages = new List<MailWOMessage>();
				// An empty Mailbox reads the logon's own inbox; otherwise the named mailbox is
				// read. Both branches count, write and log in the same way.
				if (string.IsNullOrEmpty(GlobalVariables.g_MailConfig.ews_configuration.Mailbox))
				{
					int iMessageAvailable = 0;
					int iMessageDownloaded = 0;
					bool bRet = ewsMail.ListMessage(ProcessMessage, listEWSMessages, out iMessageDownloaded, out iMessageAvailable);
					if (bRet)
					{
						if (iMessageAvailable > 0)
						{
							log.InfoFormat("Found {0} new EWS message{1} in inbox", iMessageAvailable, iMessageAvailable > 1 ? "s" : "");
						}
						else
						{
							log.Debug("No new EWS messages found in inbox");
						}

						// Write external file to notify generator
						if (listEWSMessages.Count > 0)
						{
							log.InfoFormat("Downloaded {0} EWS Email messages", listEWSMessages.Count);
							AAMWorkOrder workOrder = new AAMWorkOrder()
							{
								Vendor = GlobalVariables.ProductName
							};

							workOrder.Collection.AddRange(listEWSMessages);
							// The GUID gives each download its own .WM file, so successive polls
							// write separate files.
							string strFilePath = GlobalVariables.g_WOInputPath + @"\" + GlobalVariables.EngineName + @"\EMAIL_MESSAGES_{" + Guid.NewGuid() + "}.WM";
							string strWoError;
							if (!workOrder.WriteWO(strFilePath, true, out strWoError))
							{
								log.ErrorFormat("Failed to write out email downloaded message WO: {0}\r\n{1}", strFilePath, strWoError);
							}
						}
						else
						{
							string strMessage = "No matching EWS messages found in inbox";
							// Logged at Info when messages existed but ProcessMessage collected
							// none, for example when all were ignored in share mode. Logged at
							// Debug when the inbox was empty.
							if (iMessageAvailable > 0)
							{
								log.Info(strMessage);
							}
							else
							{
								log.Debug(strMessage);
							}
						}
					}
					else
					{
						log.ErrorFormat("Failed to read EWS messages. Error: {0}", ewsMail.errorMessage);
					}

					return bRet;
				}
				else
				{
					int iMessageAvailable = 0;
					int iMessageDownloaded = 0;
					bool bRet = ewsMail.ListMessage(GlobalVariables.g_MailConfig.ews_configuration.Mailbox, ProcessMessage, listEWSMessages, out iMessageDownloaded, out iMessageAvailable);
					if (bRet)
					{
						if (iMessageAvailable > 0)
						{
							log.InfoFormat("Found {0} new EWS message{1} in mailbox '{2}'", iMessageAvailable, iMessageAvailable > 1 ? "s" : "", GlobalVariables.g_MailConfig.ews_configuration.Mailbox);
						}
						else
						{
							log.Debug("No new EWS messages found in inbox");
						}

						// Write external file to notify generator
						if (listEWSMessages.Count > 0)
						{
							log.InfoFormat("Downloaded {0} EWS Email messages", listEWSMessages.Count);
							AAMWorkOrder workOrder = new AAMWorkOrder()
							{
								Vendor = GlobalVariables.ProductName
							};

							workOrder.Collection.AddRange(listEWSMessages);
							string strFilePath = GlobalVariables.g_WOInputPath + @"\" + GlobalVariables.EngineName + @"\EMAIL_MESSAGES_{" + Guid.NewGuid() + "}.WM";
							string strWoError;
							if (!workOrder.WriteWO(strFilePath, true, out strWoError))
							{
								log.ErrorFormat("Failed to write out email downloaded message WO: {0}\r\n{1}", strFilePath, strWoError);
							}
						}
						else
						{
							string strMessage = string.Format("No matching EWS messages found in mailbox '{0}'", GlobalVariables.g_MailConfig.ews_configuration.Mailbox);
							if (iMessageAvailable > 0)
							{
								log.Info(strMessage);
							}
							else
							{
								log.Debug(strMessage);
							}
						}
					}
					else
					{
						log.ErrorFormat("Failed to read EWS messages. Error: {0}", ewsMail.errorMessage);
					}

					return bRet;
				}
			}
			catch (Exception excp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, excp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", excp.StackTrace);
			}

			return false;
		}

		/// <summary>
		/// Same flow as ReadEWSMail, but for a MAPI profile. ReadProfile is opened if set,
		/// otherwise the send Profile. The password is passed through EncryptOrDecryptPassword
		/// keyed by Profile even when ReadProfile is opened.
		/// </summary>
		private static bool ReadMAPIMail()
		{
			try
			{
				string strUserPassword = Utilities.EncryptOrDecryptPassword(GlobalVariables.g_MailConfig.mapi_configuration.Profile, GlobalVariables.g_MailConfig.mapi_configuration.Password, false);
				MAPIMail mapiMail = new MAPIMail(string.IsNullOrEmpty(GlobalVariables.g_MailConfig.mapi_configuration.ReadProfile) ? GlobalVariables.g_MailConfig.mapi_configuration.Profile : GlobalVariables.g_MailConfig.mapi_configuration.ReadProfile, strUserPassword);
				List<MailWOMessage> listMAPIMessages = new List<MailWOMessage>();
				int iMessageAvailable = 0;
				int iMessageDownloaded = 0;
				bool bRet = mapiMail.ListMessage(ProcessMessage, listMAPIMessages, out iMessageDownloaded, out iMessageAvailable);
				if (bRet)
				{
					if (iMessageAvailable > 0)
					{
						log.InfoFormat("Found {0} new MAPI message{1} in inbox", iMessageAvailable, iMessageAvailable > 1 ? "s" : "");
					}
					else
					{
						log.Debug("No new MAPI messages found in inbox");
					}

					// Write external file to notify generator
					if (listMAPIMessages.Count > 0)
					{
						log.InfoFormat("Downloaded {0} MAPI Email messages", listMAPIMessages.Count);
						AAMWorkOrder workOrder = new AAMWorkOrder()
						{
							Vendor = GlobalVariables.ProductName
						};

						workOrder.Collection.AddRange(listMAPIMessages);
						string strFilePath = GlobalVariables.g_WOInputPath + @"\" + GlobalVariables.EngineName + @"\EMAIL_MESSAGES_{" + Guid.NewGuid() + "}.WM";
						string strWoError;
						if (!workOrder.WriteWO(strFilePath, true, out strWoError))
						{
							log.ErrorFormat("Failed to write out email downloaded message WO: {0}\r\n{1}", strFilePath, strWoError);
						}
					}
					else
					{
						string strMessage = "No matching MAPI messages found in inbox";
						if (iMessageAvailable > 0)
						{
							log.Info(strMessage);
						}
						else
						{
							log.Debug(strMessage);
						}
					}
				}
				else
				{
					log.ErrorFormat("Failed to read MAPI messages. Error: {0}", mapiMail.errorMessage);
				}

				return bRet;
			}
			catch (Exception excp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, excp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", excp.StackTrace);
			}

			return false;
		}

		/// <summary>
		/// Reads a POP3 or IMAP inbox. SSL start mode is Passive and login is USER/PASS unless
		/// SSLMode or Auth name something else. Results pass through ProcessMessage into one .WM
		/// file, as in ReadEWSMail, and the password is keyed by User.
		/// </summary>
		private static bool ReadInternetMail()
		{
			bool bRet = false;

			try
			{
				string strUserPassword = Utilities.EncryptOrDecryptPassword(GlobalVariables.g_MailConfig.internet_receive_configuration.User, GlobalVariables.g_MailConfig.internet_receive_configuration.Password, false);
				List<MailWOMessage> listInternetMessages = new List<MailWOMessage>();
				int iMessageAvailable = 0;
				int iMessageDownloaded = 0;

				// passive as by default
				ArgentMailSSLStartModes argentMailSSLStartModes = ArgentMailSSLStartModes.Passive;
				if (string.IsNullOrEmpty(GlobalVariables.g_MailConfig.internet_receive_configuration.SSLMode))
				{
					// default;
				}
				else
				{
					argentMailSSLStartModes = GlobalVariables.g_MailConfig.internet_receive_configuration.SSLMode.GetArgentMailSSLStartMode();
				}

				ArgentMailAuthMechanisms argentMailAuthMechanisms = ArgentMailAuthMechanisms.luser; // luser = USER & PASS
				if (string.IsNullOrEmpty(GlobalVariables.g_MailConfig.internet_receive_configuration.Auth))
				{
					// default;
				}
				else
				{
					argentMailAuthMechanisms = GlobalVariables.g_MailConfig.internet_receive_configuration.Auth.GetArgentMailAuthMechanism();
				}

				// Any Type other than IMAP is read as POP3.
				if (GlobalVariables.g_MailConfig.internet_receive_configuration.Type == InternetReceiveMailConfig.InternetReceiveMailType.IMAP)
				{
					ImapMail imapMail = new ImapMail(GlobalVariables.g_MailConfig.internet_receive_configuration.Host, GlobalVariables.g_MailConfig.internet_receive_configuration.User, strUserPassword, GlobalVariables.g_MailConfig.internet_receive_configuration.Port);
					imapMail.SslStartMode = argentMailSSLStartModes;
					imapMail.ImapAuth = argentMailAuthMechanisms;
					bRet = imapMail.ListMessage(ProcessMessage, listInternetMessages, out iMessageDownloaded, out iMessageAvailable);
					if (!bRet)
					{
						log.ErrorFormat("Failed to read IMAP messages. Error: {0}", imapMail.errorMessage);
					}
				}
				else
				{
					PopMail popMail = new PopMail(GlobalVariables.g_MailConfig.internet_receive_configuration.Host, GlobalVariables.g_MailConfig.internet_receive_configuration.User, strUserPassword, GlobalVariables.g_MailConfig.internet_receive_configuration.Port);
					popMail.SslStartMode = argentMailSSLStartModes;
					popMail.PopAuth = argentMailAuthMechanisms;
					bRet = popMail.ListMessage(ProcessMessage, listInternetMessages, out iMessageDownloaded, out iMessageAvailable);
					if (!bRet)
					{
						log.ErrorFormat("Failed to read POP3 messages. Error: {0}", popMail.errorMessage);
					}
				}

				if (bRet)
				{
					if (iMessageAvailable > 0)
					{
						log.InfoFormat("Found {0} new message{1} in internet mail inbox", iMessageAvailable, iMessageAvailable > 1 ? "s" : "");
					}
					else
					{
						log.Debug("No new messages found in inbox");
					}

					// Write external file to notify generator
					if (listInternetMessages.Count > 0)
					{
						log.InfoFormat("Downloaded {0} Internet Email messages", listInternetMessages.Count);
						AAMWorkOrder workOrder = new AAMWorkOrder()
						{
							Vendor = GlobalVariables.ProductName
						};

						workOrder.Collection.AddRange(listInternetMessages);
						string strFilePath = GlobalVariables.g_WOInputPath + @"\" + GlobalVariables.EngineName + @"\EMAIL_MESSAGES_{" + Guid.NewGuid() + "}.WM";
						string strWoError;
						if (!workOrder.WriteWO(strFilePath, true, out strWoError))
						{
							log.ErrorFormat("Failed to write out email downloaded message WO: {0}\r\n{1}", strFilePath, strWoError);
						}
					}
					else
					{
						string strMessage = "No matching Internet messages found in inbox";
						if (iMessageAvailable > 0)
						{
							log.Info(strMessage);
						}
						else
						{
							log.Debug(strMessage);
						}
					}
				}

				return bRet;
			}
			catch (Exception excp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, excp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", excp.StackTrace);
			}

			return false;
		}

		/// <summary>
		/// Callback for every ListMessage call. data is the caller's list, and each accepted
		/// message is appended to it as a MailWOMessage holding the sender, subject and body. The
		/// out flags start as mark-read, keep and continue, and accepted messages are also flagged
		/// for deletion. Returns false only when an exception is caught, for example when data is
		/// not a List&lt;MailWOMessage&gt; and Add runs on null.
		/// </summary>
		static bool ProcessMessage(string sender, string subject, string message, string header, object data, out bool bSetReadFlag, out bool bShouldDelete, out bool bExitLoop)
		{
			bSetReadFlag = true;
			bShouldDelete = false;
			bExitLoop = false;
			try
			{
				// Check if the message is a command message from the share-mode partner
				if (GlobalVariables.g_bInboxShareMode)
				{
					// check if this is a command message
					bool bIsCmdMessage = false;
					// Matching runs against the upper-cased body, so "(answ:uid=" also counts. A
					// message without any marker returns true with bSetReadFlag true and
					// bShouldDelete false, and it is not added to the list.
					string[] arrCommands = { "(ANSW:UID=", "(MANT:UID=", "(NOAN:UID=", "(RESOLVE:UID=", "(SUSPEND:UID=" };
					string strUpperBody = message.ToUpper();
					foreach (string strCommand in arrCommands)
					{
						if (strUpperBody.IndexOf(strCommand) >= 0)
						{
							bIsCmdMessage = true;
							break;
						}
					}

					if (!bIsCmdMessage)
					{
						log.DebugFormat("(IGNORED) Message from {0}: {1}", sender, subject);
						return true;
					}
				}

				log.InfoFormat("Message from {0}: {1}", sender, subject);
				List<MailWOMessage> listMessages = data as List<MailWOMessage>;
				MailWOMessage ewsMessage = new MailWOMessage()
				{
					Sender = sender,
					Subject = subject,
					Message = message
				};

				listMessages.Add(ewsMessage);

				// check to see whether or not to delete
				bShouldDelete = true;
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Returns true at once while the cached token is younger than
		/// g_EWSAccessToken_Keep_Minutes: for example, a token acquired at 10:00 with 5 minutes is
		/// reused by calls up to 10:05. Otherwise it tries the certificate thumbprint if one is
		/// set, then the client secret. Success stores the token and its time; failure clears both,
		/// so the next call tries again.
		/// </summary>
		private static bool GetEWSToken(ref string reason)
		{
			if (GlobalVariables.g_EWSAccessToken_Acquired_Time != null)
			{
				if (GlobalVariables.g_EWSAccessToken_Acquired_Time.Value.AddMinutes(GlobalVariables.g_EWSAccessToken_Keep_Minutes) >= DateTime.Now)
				{
					return true;
				}
			}

			bool bRet = false;
			string token = string.Empty;

			if (!String.IsNullOrEmpty(GlobalVariables.g_MailConfig.ews_configuration.certificate_thumbprint))
			{
				string certificate_thumbprint = Utilities.EncryptOrDecryptPassword(GlobalVariables.g_MailConfig.ews_configuration.ExchangeLogon, GlobalVariables.g_MailConfig.ews_configuration.certificate_thumbprint, false);
				// AzureCloudInstance is converted with Int2Enum, with
				// AzureCloudInstanceType.PUBLIC given as its default argument.
				bRet = EWSMail.GetEWSTokenWithThumbprintPS(GlobalVariables.g_MailConfig.ews_configuration.appId, GlobalVariables.g_MailConfig.ews_configuration.tenantId, certificate_thumbprint, GlobalVariables.g_MailConfig.ews_configuration.AzureCloudInstance.Int2Enum(AzureCloudInstanceType.PUBLIC), ref token, ref reason);
				if (!bRet)
				{
					log.ErrorFormat("Failed to acquire EWS token by Certificate Thumbprint ({0})", reason);
				}
			}

			// Runs when no thumbprint is set and also after a thumbprint failure, so reason ends
			// up holding the client-secret attempt's text.
			if (!bRet)
			{
				string clientSecret = Utilities.EncryptOrDecryptPassword(GlobalVariables.g_MailConfig.ews_configuration.ExchangeLogon, GlobalVariables.g_MailConfig.ews_configuration.clientSecret, false);
				bRet = EWSMail.GetEWSTokenWithClientSecretPS(GlobalVariables.g_MailConfig.ews_configuration.appId, GlobalVariables.g_MailConfig.ews_configuration.tenantId, clientSecret, GlobalVariables.g_MailConfig.ews_configuration.AzureCloudInstance.Int2Enum(AzureCloudInstanceType.PUBLIC), ref token, ref reason);
				if (!bRet)
				{
					log.ErrorFormat("Failed to acquire EWS token by Client Secret ({0})", reason);
				}
			}

			if (bRet)
			{
				GlobalVariables.g_EWSAccessToken = token;
				GlobalVariables.g_EWSAccessToken_Acquired_Time = DateTime.Now;
			}
			else
			{
				GlobalVariables.g_EWSAccessToken = string.Empty;
				GlobalVariables.g_EWSAccessToken_Acquired_Time = null;
			}

			return bRet;
		}
		/// <summary>
		/// Sends one request through Exchange using the same credential rules as ReadEWSMail, plus
		/// the cloud instance on the msgraph path. Returns true on success. Otherwise reason holds
		/// the not-configured text, the token failure, the library's error message or the exception
		/// message.
		/// </summary>
		private static bool SendEWSMail(MailWOReq req, out string reason)
		{
			reason = string.Empty;
			try
			{
				if (GlobalVariables.g_MailConfig?.ews_configuration?.IsConfigured != true)
				{
					reason = "Exchange mail (send) is not configured";
					return false;
				}

				EWSMail ewsMail = new EWSMail(GlobalVariables.g_ExchangeVersion, GlobalVariables.g_MailConfig.ews_configuration.ExchangeLogon);
				if (GlobalVariables.g_MailConfig.ews_configuration.ExchangeUrl?.ToLower() == "msgraph")
				{
					ewsMail.appId = GlobalVariables.g_MailConfig.ews_configuration.appId;
					ewsMail.tenantId = GlobalVariables.g_MailConfig.ews_configuration.tenantId;
					if (!String.IsNullOrEmpty(GlobalVariables.g_MailConfig.ews_configuration.certificate_thumbprint))
					{
						ewsMail.certificate_thumbprint = Utilities.EncryptOrDecryptPassword(GlobalVariables.g_MailConfig.ews_configuration.ExchangeLogon, GlobalVariables.g_MailConfig.ews_configuration.certificate_thumbprint, false);
					}
					else
					{
						ewsMail.clientSecret = Utilities.EncryptOrDecryptPassword(GlobalVariables.g_MailConfig.ews_configuration.ExchangeLogon, GlobalVariables.g_MailConfig.ews_configuration.clientSecret, false);
					}

					// Connect to desired instance
					ewsMail.instance = GlobalVariables.g_MailConfig.ews_configuration.AzureCloudInstance.Int2Enum(AzureCloudInstanceType.PUBLIC);
				}
				else
				{
					if (GlobalVariables.g_MailConfig.ews_configuration.UseOAuth)
					{
						if (!GetEWSToken(ref reason))
						{
							return false;
						}

						ewsMail.EWSAccessToken = GlobalVariables.g_EWSAccessToken;
					}
					else
					{
						ewsMail.ExchangePassword = Utilities.EncryptOrDecryptPassword(GlobalVariables.g_MailConfig.ews_configuration.ExchangeLogon, GlobalVariables.g_MailConfig.ews_configuration.ExchangePassword, false);
					}
				}

				ewsMail.SetExchangeUrl(GlobalVariables.g_MailConfig.ews_configuration.ExchangeUrl);
				ewsMail.IgnoreExpiredCertificate = GlobalVariables.g_bExchangeAcceptExpiredCertificate;

				List<String> arrAttachments;
				Dictionary<String, String> arrResources;
				List<String> arrFilesToDelete;
				// PrepareAttachments returns attachment paths, inline resources and temporary
				// files. The inner finally deletes the temporary files whether or not the send
				// succeeds, and each retry calls this method again, so each attempt prepares them
				// anew.
				req.PrepareAttachments(out arrAttachments, out arrResources, out arrFilesToDelete);

				try
				{
					bool bRet = ewsMail.SendMessage(req.Recipients, req.Importance, req.Subject, req.Message, req.arrImage?.ToArray(), arrAttachments.ToArray(), req.Cc, req.Bcc, arrResources);
					if (bRet)
					{
						log.InfoFormat("Successfully sent messages to {0}", req.Recipients);
						return true;
					}
					else
					{
						reason = ewsMail.errorMessage;
						log.ErrorFormat("Failed to send messages to {0}. Error: {1}", req.Recipients, ewsMail.errorMessage);
						return false;
					}
				}
				finally
				{
					// Delete temporary attachment files
					foreach (string sattach in arrFilesToDelete)
					{
						try
						{
							File.Delete(sattach);
						}
						catch (Exception e)
						{
							log.WarnFormat("Could not delete temporary attachment file: {0} ({1})", sattach, e.ExceptionSimpleToString());
						}
					}
				}
			}
			catch (Exception excp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, excp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", excp.StackTrace);
				reason = excp.Message;
			}

			return false;
		}

		/// <summary>
		/// Sends one request through the MAPI Profile, never ReadProfile. Results, reasons and
		/// temporary-file cleanup follow SendEWSMail.
		/// </summary>
		private static bool SendMAPIMail(MailWOReq req, out string reason)
		{
			reason = string.Empty;
			try
			{
				if (GlobalVariables.g_MailConfig?.mapi_configuration?.IsConfigured != true)
				{
					reason = "MAPI mail (send) is not configured";
					return false;
				}

				string strUserPassword = Utilities.EncryptOrDecryptPassword(GlobalVariables.g_MailConfig.mapi_configuration.Profile, GlobalVariables.g_MailConfig.mapi_configuration.Password, false);
				MAPIMail mapiMail = new MAPIMail(GlobalVariables.g_MailConfig.mapi_configuration.Profile, strUserPassword);

				List<String> arrAttachments;
				Dictionary<String, String> arrResources;
				List<String> arrFilesToDelete;
				req.PrepareAttachments(out arrAttachments, out arrResources, out arrFilesToDelete);

				try
				{
					bool bRet = mapiMail.SendMessage(req.Recipients, req.Importance, req.Subject, req.Message, req.arrImage?.ToArray(), arrAttachments.ToArray(), req.Cc, req.Bcc, arrResources);
					if (bRet)
					{
						log.InfoFormat("Successfully sent messages to {0}", req.Recipients);
						return true;
					}
					else
					{
						reason = mapiMail.errorMessage;
						log.ErrorFormat("Failed to send messages to {0}. Error: {1}", req.Recipients, mapiMail.errorMessage);
						return false;
					}
				}
				finally
				{
					// Delete temporary attachment files
					foreach (string sattach in arrFilesToDelete)
					{
						try
						{
							File.Delete(sattach);
						}
						catch (Exception e)
						{
							log.WarnFormat("Could not delete temporary attachment file: {0} ({1})", sattach, e.ExceptionSimpleToString());
						}
					}
				}
			}
			catch (Exception excp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, excp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", excp.StackTrace);
				reason = excp.Message;
			}

			return false;
		}

		/// <summary>
		/// Builds an SmtpMail from internet_send_configuration, and an empty Host counts as not
		/// configured. An empty SSLMode gives Passive and an empty SmtpAuth gives USER/PASS. The
		/// password is set only when UsePassword is true, passed through EncryptOrDecryptPassword
		/// keyed by Profile.
		/// </summary>
		private static bool SendSmtpMail(MailWOReq req, out string reason)
		{
			reason = string.Empty;
			try
			{
				if (string.IsNullOrEmpty(GlobalVariables.g_MailConfig?.internet_send_configuration?.Host))
				{
					reason = "SMTP mail (send) is not configured";
					return false;
				}

				SmtpMail smtpMail = new SmtpMail(GlobalVariables.g_MailConfig.internet_send_configuration.Host, GlobalVariables.g_MailConfig.internet_send_configuration.Profile, GlobalVariables.g_MailConfig.internet_send_configuration.Port);
				if (string.IsNullOrEmpty(GlobalVariables.g_MailConfig.internet_send_configuration.SSLMode))
				{
					smtpMail.SslStartMode = ArgentMailSSLStartModes.Passive;
				}
				else
				{
					smtpMail.SslStartMode = GlobalVariables.g_MailConfig.internet_send_configuration.SSLMode.GetArgentMailSSLStartMode();
				}

				if (string.IsNullOrEmpty(GlobalVariables.g_MailConfig.internet_send_configuration.SmtpAuth))
				{
					smtpMail.SmtpAuth = ArgentMailAuthMechanisms.luser;	// USER & PASS as by default
				}
				else
				{
					smtpMail.SmtpAuth = GlobalVariables.g_MailConfig.internet_send_configuration.SmtpAuth.GetArgentMailAuthMechanism();
				}

				smtpMail.SenderName = GlobalVariables.g_MailConfig.internet_send_configuration.SendName;
				smtpMail.SenderAlternativeAddress = GlobalVariables.g_MailConfig.internet_send_configuration.SendAddress;
				smtpMail.ReplyToName = GlobalVariables.g_MailConfig.internet_send_configuration.ReplyToName;
				smtpMail.ReplyToAddress = GlobalVariables.g_MailConfig.internet_send_configuration.ReplyAddress;
				smtpMail.ReturnPath = GlobalVariables.g_MailConfig.internet_send_configuration.ReturnPath;
				smtpMail.MessageDomain = GlobalVariables.g_MailConfig.internet_send_configuration.MessageDomain;

				if (GlobalVariables.g_MailConfig.internet_send_configuration.UsePassword)
				{
					smtpMail.SenderPassword = Utilities.EncryptOrDecryptPassword(GlobalVariables.g_MailConfig.internet_send_configuration.Profile, GlobalVariables.g_MailConfig.internet_send_configuration.Password, false);
				}

				List<String> arrAttachments;
				Dictionary<String, String> arrResources;
				List<String> arrFilesToDelete;
				req.PrepareAttachments(out arrAttachments, out arrResources, out arrFilesToDelete);

				bool bRet = false;
				try
				{
					bRet = smtpMail.SendMessage(req.Recipients, req.Importance, req.Subject, req.Message, req.arrImage?.ToArray(), arrAttachments.ToArray(), req.Cc, req.Bcc, arrResources);
					if (bRet)
					{
						log.InfoFormat("Successfully sent messages to {0}", req.Recipients);
						return true;
					}
					else
					{
						reason = smtpMail.errorMessage;
						log.ErrorFormat("Failed to send messages to {0} ({1})", req.Recipients, smtpMail.errorMessage);
					}
				}
				finally
				{
					// Delete temporary image files once the message has been sent
					if (bRet && req.arrImage?.Count > 0)
					{
						// Image files are removed only after a successful SMTP send, so a failed
						// attempt leaves them in place for the next retry or channel.
						foreach (string simg in req.arrImage)
						{
							try
							{
								File.Delete(simg);
							}
							catch (Exception e)
							{
								log.WarnFormat("Could not delete temporary image file: {0} ({1})", simg, e.ExceptionSimpleToString());
							}
						}
					}

					// Delete temporary attachment files
					foreach (string sattach in arrFilesToDelete)
					{
						try
						{
							File.Delete(sattach);
						}
						catch (Exception e)
						{
							log.WarnFormat("Could not delete temporary attachment file: {0} ({1})", sattach, e.ExceptionSimpleToString());
						}
					}
				}
			}
			catch (Exception excp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, excp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", excp.StackTrace);
				reason = excp.Message;
			}

			return false;
		}

		/// <summary>
		/// Parses a .WO file as a mixed request work order and keeps only its MailWOReq entries, in
		/// the order ReadWO returns them. Returns false with an empty list when ReadWO fails or an
		/// exception is caught.
		/// </summary>
		private static bool ReadOneMailReqWO(string wo, out List<MailWOReq> reqList)
		{
			reqList = new List<MailWOReq>();
			try
			{
				List<WOBase> workOrders;
				string strWoRevision, strWoContent, strWoError;
				bool bErrorMessageSent;
				// Only the success flag, the error text and the parsed orders are used; the other
				// outputs are ignored.
				if (!AAMWorkOrder.ReadWO(wo, false, AAMWorkOrder.AAMWorkOrderType.MIXED_REQ, out strWoRevision, out strWoContent, out _, out workOrders, out strWoError, out bErrorMessageSent))
				{
					log.ErrorFormat("Failed to read WO: {0}", wo);
					log.Error(strWoError);
					return false;
				}

				foreach (WOBase order in workOrders)
				{
					if (order is MailWOReq)
					{
						reqList.Add(order as MailWOReq);
					}
				}
				log.DebugFormat("De-serialized WO: {0}", wo);
				return true;
			}
			catch (Exception excp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, excp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", excp.StackTrace);
			}

			return false;
		}

		/// <summary>
		/// Ctrl-C handler for console mode. Setting e.Cancel keeps the runtime from ending the
		/// process, so shutdown goes through SignalShutDown instead.
		/// </summary>
		static void Console_CancelKeyPress(object sender, ConsoleCancelEventArgs e)
		{
			try
			{
				log.Info("Ctrl-C detected. Shutting down service");
				GlobalVariables.SignalShutDown();
				e.Cancel = true;
			}
			catch (Exception excp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, excp.Message);
				log.FatalFormat("Exception Trace: {0}", excp.StackTrace);
			}
		}

		/// <summary>
		/// One logger, named after MyService, shared by every method here.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Fills g_DebugLevel from the DEBUG_LEVEL app setting when it is not already set, using an
		/// empty string if the setting is absent. Then it sets up log4net with a separate
		/// warnings-and-errors file. Returns false on any exception, and Initialize does not check
		/// the result.
		/// </summary>
		static bool ConfigureLogger()
		{
			try
			{
				if (string.IsNullOrEmpty(GlobalVariables.g_DebugLevel))
				{
					GlobalVariables.g_DebugLevel = System.Configuration.ConfigurationManager.AppSettings["DEBUG_LEVEL"] ?? string.Empty;
				}

				Log4NetWrapper wrapper = new Log4NetWrapper();
				return wrapper.ConfigureLog4Net(false, "Warning_And_Errors\\Email_Warning_And_Errors.txt", true, false, false);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Runs once before either host mode starts the worker. It sets the engine alias, logging,
		/// the single-instance event, the MAIL_WO folder and every tuning value, each read from app
		/// settings with a default for missing or unparsable text and clamped to a range. Returns
		/// false, after which the caller exits, when another instance holds the event, the folder
		/// cannot be created, or an exception is caught.
		/// </summary>
		static bool Initialize()
		{
			try
			{
				if (string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
				{
					// The alias comes from the service configuration in this assembly's folder
					// when one is found, otherwise from this process's own app settings.
					System.Configuration.Configuration config = GlobalVariables.GetAAMSvcConfiguration(Utilities.GetCurrentAssemblyDirectory());
					if (config == null)
					{
						GlobalVariables.g_EngineAlias = ConfigurationManager.AppSettings["alias"];
					}
					else
					{
						GlobalVariables.g_EngineAlias = config.AppSettings.Settings["alias"]?.Value;
					}
				}

				ConfigureLogger();

				log.Info(Utilities.PairValues("AppDomain", AppDomain.CurrentDomain.FriendlyName));
				log.Info(Utilities.PairValues("Product Name", GlobalVariables.ProductName));
				log.Info(Utilities.PairValues("Product Version", $"{GlobalVariables.ProductDisplayVersion} (Build Version: {GlobalVariables.ProductVersion})"));

				// An alias equal to the machine name, ignoring case, is cleared, so only a
				// differing alias is kept and logged.
				if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) && string.Compare(GlobalVariables.g_EngineAlias, Environment.MachineName, true) != 0)
				{
					log.Info(Utilities.PairValues("Generator Machine Name", Environment.MachineName));
					log.Info(Utilities.PairValues("Generator Alias", GlobalVariables.g_EngineAlias));
				}
				else
				{
					GlobalVariables.g_EngineAlias = string.Empty;
				}

				try
				{
					bool createdNew;
					// The named Global stop event also guards against a second instance. If it
					// already exists, or creating it throws, startup ends. EngineName is part of
					// the name, so the guard applies per engine.
					GlobalVariables.g_eventStop = new EventWaitHandle(false, EventResetMode.ManualReset, @"Global\AAMMailSharp@" + GlobalVariables.EngineName, out createdNew);

					if (!createdNew)
					{
						log.InfoFormat(@"Single instance of {0} is allowed", Path.GetFileName(Assembly.GetEntryAssembly().Location));
						return false;
					}
				}
				catch
				{
					log.InfoFormat(@"Single instance of {0} is allowed", Path.GetFileName(Assembly.GetEntryAssembly().Location));
					return false;
				}

				// Opened by name without a createdNew check, so every process using this name
				// shares one queue-length flag.
				GlobalVariables.g_eventLongQueue = new EventWaitHandle(false, EventResetMode.ManualReset, @"Global\MailLongQueue@" + GlobalVariables.EngineName);

				// Requests are read from MAIL_WO next to the executable. This engine's own
				// subfolder, which also receives the downloaded .WM files, is created here, and
				// startup fails if that is not possible.
				GlobalVariables.g_WOInputPath = Utilities.GetCurrentAssemblyDirectory() + @"\MAIL_WO";
				string strMachineWODir = GlobalVariables.g_WOInputPath + "\\" + GlobalVariables.EngineName;
				if (!Directory.Exists(strMachineWODir))
				{
					try
					{
						Utilities.MyCreateDirectory(strMachineWODir);
						log.DebugFormat("CREATED WO directory: {0}", strMachineWODir);
					}
					catch (Exception excp)
					{
						log.FatalFormat("Could not create WO directory '{0}' ({1})", strMachineWODir, excp.Message);
						return false;
					}
				}

				// Email Sending and polling configuration
				// Retry delay
				string strRetryDelay = System.Configuration.ConfigurationManager.AppSettings["retry_delay"];
				// retry_delay: missing or unparsable text gives 30 seconds, zero or less gives 3,
				// and larger values are capped at 300. For example, "0" gives 3 and "500" gives
				// 300.
				if (!int.TryParse(strRetryDelay, out GlobalVariables.g_iSendDelay))
				{
					GlobalVariables.g_iSendDelay = 30;
				}
				else
				{
					if (GlobalVariables.g_iSendDelay <= 0)
					{
						GlobalVariables.g_iSendDelay = 3;
					}
					else if (GlobalVariables.g_iSendDelay > 300)
					{
						GlobalVariables.g_iSendDelay = 300;
					}
				}

				log.Info(Utilities.PairValues("Retry Delay", string.Format("{0:n0} seconds", GlobalVariables.g_iSendDelay)));

				// Max retry for Email Send Target
				string strMaxRetry = System.Configuration.ConfigurationManager.AppSettings["send_retry"];
				// send_retry: defaults to 3. Zero or negative gives 0, meaning one attempt per
				// channel, and values above 10 become 10.
				if (!int.TryParse(strMaxRetry, out GlobalVariables.g_iSendRetry))
				{
					GlobalVariables.g_iSendRetry = 3;
				}
				else
				{
					if (GlobalVariables.g_iSendRetry <= 0)
					{
						GlobalVariables.g_iSendRetry = 0;
					}
					else if (GlobalVariables.g_iSendRetry > 10)
					{
						GlobalVariables.g_iSendRetry = 10;
					}
				}

				log.Info(Utilities.PairValues("Retry Count", GlobalVariables.g_iSendRetry.ToString("n0")));

				// Loop interval
				string strLoopInterval = System.Configuration.ConfigurationManager.AppSettings["loop_interval"];
				// loop_interval: defaults to 3 seconds and is kept within 1 to 60. It sets the
				// wait on g_eventStop between passes of the worker loop.
				if (!int.TryParse(strLoopInterval, out GlobalVariables.g_iLoopInterval))
				{
					GlobalVariables.g_iLoopInterval = 3;
				}
				else
				{
					if (GlobalVariables.g_iLoopInterval <= 0)
					{
						GlobalVariables.g_iLoopInterval = 3;
					}
					else if (GlobalVariables.g_iLoopInterval > 60)
					{
						GlobalVariables.g_iLoopInterval = 60;
					}
				}
				log.Info(Utilities.PairValues("Loop Interval", string.Format("{0:n0} seconds", GlobalVariables.g_iLoopInterval)));

				// Max retain hours for bad mail
				string strMaxRetainHours = System.Configuration.ConfigurationManager.AppSettings["max_resend_hours"];
				// max_resend_hours: defaults to 24 and is kept within 1 to 24. FAILED_TO_SEND
				// files older than this are discarded.
				if (!int.TryParse(strMaxRetainHours, out GlobalVariables.g_BadMailRetainHours))
				{
					GlobalVariables.g_BadMailRetainHours = 24;
				}
				else
				{
					if (GlobalVariables.g_BadMailRetainHours <= 0)
					{
						GlobalVariables.g_BadMailRetainHours = 1;
					}
					else if (GlobalVariables.g_BadMailRetainHours > 24)
					{
						GlobalVariables.g_BadMailRetainHours = 24;
					}
				}
				log.Info(Utilities.PairValues("Bad Mail Retention", string.Format("{0:n0} hours", GlobalVariables.g_BadMailRetainHours)));

				// Wait interval (in minutes) to poll bad mail folder
				string strRetryMinutes = System.Configuration.ConfigurationManager.AppSettings["wait_resend_minutes"];
				// wait_resend_minutes: defaults to 5 and is kept within 1 to 60. It sets the gap
				// between scans of FAILED_TO_SEND.
				if (!int.TryParse(strRetryMinutes, out GlobalVariables.g_BadMailRetryMinutes))
				{
					GlobalVariables.g_BadMailRetryMinutes = 5;
				}
				else
				{
					if (GlobalVariables.g_BadMailRetryMinutes <= 0)
					{
						GlobalVariables.g_BadMailRetryMinutes = 1;
					}
					else if (GlobalVariables.g_BadMailRetryMinutes > 60)
					{
						GlobalVariables.g_BadMailRetryMinutes = 60;
					}
				}
				log.Info(Utilities.PairValues("Bad Mail Retry Wait", string.Format("{0:n0} minutes", GlobalVariables.g_BadMailRetryMinutes)));

				// Bad mail queue limit
				string strQueueLimit = System.Configuration.ConfigurationManager.AppSettings["queue_warn_limit"];
				// queue_warn_limit: missing, unparsable or non-positive values take
				// Constants.DefaultLongQueueLimit, and the cap is 1000.
				if (!int.TryParse(strQueueLimit, out GlobalVariables.g_iLongQueueLimit))
				{
					GlobalVariables.g_iLongQueueLimit = Constants.DefaultLongQueueLimit;
				}
				else
				{
					if (GlobalVariables.g_iLongQueueLimit <= 0)
					{
						GlobalVariables.g_iLongQueueLimit = Constants.DefaultLongQueueLimit;
					}
					else if (GlobalVariables.g_iLongQueueLimit > 1000)
					{
						GlobalVariables.g_iLongQueueLimit = 1000;
					}
				}
				log.Info(Utilities.PairValues("Queue Length Limit", GlobalVariables.g_iLongQueueLimit.ToString("n0")));

				// Exchange compatibility
				string strCompatibility = System.Configuration.ConfigurationManager.AppSettings["exchange_version"];
				// Version names are matched ignoring case, and empty or unrecognised text falls
				// back to Exchange2007_SP1.
				if (string.IsNullOrEmpty(strCompatibility))
				{
					GlobalVariables.g_ExchangeVersion = ExchangeServerVersion.Exchange2007_SP1;
				}
				else if (string.Compare(strCompatibility, "Exchange2007_SP1", true) == 0)
				{
					GlobalVariables.g_ExchangeVersion = ExchangeServerVersion.Exchange2007_SP1;
				}
				else if (string.Compare(strCompatibility, "Exchange2010", true) == 0)
				{
					GlobalVariables.g_ExchangeVersion = ExchangeServerVersion.Exchange2010;
				}
				else if (string.Compare(strCompatibility, "Exchange2010_SP1", true) == 0)
				{
					GlobalVariables.g_ExchangeVersion = ExchangeServerVersion.Exchange2010_SP1;
				}
				else if (string.Compare(strCompatibility, "Exchange2010_SP2", true) == 0)
				{
					GlobalVariables.g_ExchangeVersion = ExchangeServerVersion.Exchange2010_SP2;
				}
				else if (string.Compare(strCompatibility, "Exchange2013", true) == 0)
				{
					GlobalVariables.g_ExchangeVersion = ExchangeServerVersion.Exchange2013;
				}
				else if (string.Compare(strCompatibility, "Exchange2013_SP1", true) == 0)
				{
					GlobalVariables.g_ExchangeVersion = ExchangeServerVersion.Exchange2013_SP1;
				}
				else
				{
					// default
					GlobalVariables.g_ExchangeVersion = ExchangeServerVersion.Exchange2007_SP1;
				}
				log.Info(Utilities.PairValues("EWS Compatibility", GlobalVariables.g_ExchangeVersion.GetEnumDescription()));

				// Accept expired Exchange server certificate
				string strAcceptExpiredCertificate = System.Configuration.ConfigurationManager.AppSettings["exchange_accept_expired_certificate"];
				// Any text bool.TryParse rejects, including a missing setting, turns acceptance
				// on. Only "false", in any case, turns it off.
				if (!bool.TryParse(strAcceptExpiredCertificate, out GlobalVariables.g_bExchangeAcceptExpiredCertificate))
				{
					GlobalVariables.g_bExchangeAcceptExpiredCertificate = true;
				}
				log.Info(Utilities.PairValues("Accept Expired Exchange Certificate", GlobalVariables.g_bExchangeAcceptExpiredCertificate ? "Yes" : "No"));

				// Token retire minutes
				string strEWSTokenRetireMinutes = System.Configuration.ConfigurationManager.AppSettings["ews_token_retire_minutes"];
				// Any parsable integer is used as it is, with no range check; otherwise the
				// default constant applies.
				if (string.IsNullOrEmpty(strEWSTokenRetireMinutes) || !int.TryParse(strEWSTokenRetireMinutes, out GlobalVariables.g_EWSAccessToken_Keep_Minutes))
				{
					GlobalVariables.g_EWSAccessToken_Keep_Minutes = Constants.DefaultEWSTokenKeepMinutes; // 5 minutes
				}
				log.Info(Utilities.PairValues("EWS Token Retire Minutes", GlobalVariables.g_EWSAccessToken_Keep_Minutes.ToString("n0")));

				// Inbox share mode
				string strInboxShareMode = System.Configuration.ConfigurationManager.AppSettings["inbox_shared_mode"];
				// Turned on by "1" or "true" in any case; anything else, including an empty value,
				// turns it off.
				if (!string.IsNullOrEmpty(strInboxShareMode) && (strInboxShareMode == "1" || strInboxShareMode.ToUpper() == "TRUE"))
				{
					GlobalVariables.g_bInboxShareMode = true;
				}
				else
				{
					GlobalVariables.g_bInboxShareMode = false;
				}
				log.Info(Utilities.PairValues("Inbox Share Mode", GlobalVariables.g_bInboxShareMode ? "Yes" : "No"));

				// The worker loop consults this resource checker once a minute.
				GlobalVariables.g_ResourceLimit = new ResourceLimit(true, false);
				GlobalVariables.g_MailConfigXml = Utilities.GetCurrentAssemblyDirectory() + "\\MAIL.xml";
				// A missing MAIL.xml is written as a default MailConfig. A write failure is logged
				// but does not stop startup.
				if (!File.Exists(GlobalVariables.g_MailConfigXml))
				{
					// create a skeleton first
					MailConfig initial = new MailConfig();
					try
					{
						Utilities.XmlSerializeToFile(GlobalVariables.g_MailConfigXml, initial);
					}
					catch (Exception excw)
					{
						log.ErrorFormat("Failed to write out Mail configuration file: {0} ({1})", GlobalVariables.g_MailConfigXml, excw.Message);
					}
				}

				return true;
			}
			catch (Exception excp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, excp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", excp.StackTrace);
			}

			return false;
		}

		/// <summary>
		/// Loads MAIL.xml into g_MailConfig and records its file info, which the worker compares
		/// against later to detect changes. AlternativeProtocols is split on commas, trimmed and
		/// matched ignoring case: for example, "SMTP, ews, fax" gives SMTP then EWS and a warning
		/// for fax. Returns true only when the file was read. A missing file clears the config and
		/// the protocol order and returns false.
		/// </summary>
		static bool ReadMailConfigXml()
		{
			try
			{
				if (!File.Exists(GlobalVariables.g_MailConfigXml))
				{
					GlobalVariables.g_MailConfig = null;
					lock (GlobalVariables.g_lckProtocolOrders)
					{
						GlobalVariables.g_ProtocolOrders = null;
					}
				}
				else
				{
					// FileShare.ReadWrite lets the file be read while another process has it open
					// for writing.
					using (FileStream fs = new FileStream(GlobalVariables.g_MailConfigXml, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					{
						XmlSerializer serializer = new XmlSerializer(typeof(MailConfig));
						GlobalVariables.g_MailConfig = (MailConfig)serializer.Deserialize(fs);
						GlobalVariables.g_MailConfigXmlInfo = MyFileInfo.GetFileInfo(GlobalVariables.g_MailConfigXml);

						if (!string.IsNullOrEmpty(GlobalVariables.g_MailConfig.AlternativeProtocols))
						{
							List<MailType> listOrder = new List<MailType>();
							string[] protocols = Array.ConvertAll(GlobalVariables.g_MailConfig.AlternativeProtocols.Split(new Char[] { ',' }), p => p.Trim());
							foreach (string strProtocol in protocols)
							{
								switch (strProtocol.ToLower())
								{
									case "smtp":
										listOrder.Add(MailType.SMTP);
										break;
									case "ews":
										listOrder.Add(MailType.EWS);
										break;
									case "mapi":
										listOrder.Add(MailType.MAPI);
										break;
									default:
										log.WarnFormat("Unrecognized Protocol: {0}", strProtocol);
										break;
								}
							}

							lock (GlobalVariables.g_lckProtocolOrders)
							{
								// Replaced as a whole array under the lock, so the worker's AUTO
								// list building never sees a partly built order.
								GlobalVariables.g_ProtocolOrders = listOrder.ToArray();
							}

							log.Info(Utilities.PairValues("Alternative Protocol Order", GlobalVariables.g_MailConfig.AlternativeProtocols));
						}
						else
						{
							lock (GlobalVariables.g_lckProtocolOrders)
							{
								GlobalVariables.g_ProtocolOrders = null;
							}
							log.Info(Utilities.PairValues("Alternative Protocol Order", "Not Used"));
						}

						return true;
					}
				}
			}
			catch (Exception excp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, excp.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", excp.StackTrace);
			}

			return false;
		}

		/// <summary>
		/// Topshelf start hook, also called with null by RunACL. It runs ServiceMainProc on a
		/// background thread, which does not keep the process alive, and returns at once. On an
		/// exception the host is asked to stop and false is returned.
		/// </summary>
		public bool Start(HostControl hostControl)
		{
			try
			{
				Thread thread = new Thread(ServiceMainProc)
				{
					IsBackground = true
				};

				thread.Start(hostControl);
				Utilities.WriteOmegaEventLog($"{GlobalVariables.OmegaServiceDisplayName} Service starts", EventLogEntryType.Information, 1000, "Argent Mail Generator");
				return true;
			}
			catch (Exception excp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, excp.ExceptionSimpleToString());
				log.FatalFormat("Exception Trace: {0}", excp.StackTrace);
				hostControl.Stop();
				return false;
			}
		}

		/// <summary>
		/// Topshelf stop hook. g_bNormalShutdown is set before signalling, so the worker's finally
		/// block does not ask the host to stop again. It then waits on g_eventStopInternal for up
		/// to 30 rounds of 3 seconds each, asking the host for 10 more seconds every round. If the
		/// worker has still not finished, an event-log warning records that it was abandoned. It
		/// returns true in every case.
		/// </summary>
		public bool Stop(HostControl hostControl)
		{
			try
			{
				log.Info("Service is stopping...");
				GlobalVariables.g_bNormalShutdown = true;
				GlobalVariables.SignalShutDown();	// that will usually terminate the background worker thread

				// wait for at most 5 minutes
				bool bTimeout = true;
				for (int i = 0; i < 30; i++)
				{
					hostControl.RequestAdditionalTime(TimeSpan.FromSeconds(10));
					if (GlobalVariables.g_eventStopInternal.WaitOne(3000))
					{
						bTimeout = false;
						break;
					}
					else
					{
						log.Info("Waiting...");
					}
				}

				if (bTimeout)
				{
					Utilities.WriteOmegaEventLog($"{GlobalVariables.OmegaServiceDisplayName} Service is stopped and background worker thread abandoned", EventLogEntryType.Warning, 1000, "Argent Mail Generator");
				}
				else
				{
					Utilities.WriteOmegaEventLog($"{GlobalVariables.OmegaServiceDisplayName} Service is stopped", EventLogEntryType.Information, 1000, "Argent Mail Generator");
				}

				Utilities.FlushLogger(log);
			}
			catch (Exception excp)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, excp.ExceptionSimpleToString());
				log.FatalFormat("Exception Trace: {0}", excp.StackTrace);
			}

			return true;
		}

		public static void Configure()
		{
			if (!Initialize())
			{
				return;
			}

			// Topshelf runs the service and blocks until it ends, and RunAsPrompt asks for the
			// service account when installing. Initialize runs before this, so the single-instance
			// guard and folder setup apply to every command line given to the host.
			HostFactory.Run(configure =>
			{
				configure.Service<MyService>(service =>
				{
					service.ConstructUsing(s => new MyService());
					service.WhenStarted((s, hostControl) => s.Start(hostControl));
					service.WhenStopped((s, hostControl) => s.Stop(hostControl));
				});

				configure.SetStartTimeout(TimeSpan.FromSeconds(60));
				configure.SetStopTimeout(TimeSpan.FromSeconds(120));
				configure.RunAsPrompt();
				configure.SetServiceName(GlobalVariables.OmegaServiceName);
				configure.SetDisplayName(GlobalVariables.OmegaServiceDisplayName);
				configure.SetDescription(GlobalVariables.OmegaServiceDescription);
			});
		}

		// As a console
		public static void RunACL()
		{
			// Console mode runs the same Initialize, then starts the worker with a null
			// HostControl. This thread then blocks on g_eventStop until it is set, for example
			// through the Ctrl-C handler registered below.
			if (!Initialize())
			{
				return;
			}

			Console.CancelKeyPress += new ConsoleCancelEventHandler(Console_CancelKeyPress);
			MyService service = new MyService();
			service.Start(null);

			// wait for signal
			GlobalVariables.g_eventStop.WaitOne();
		}
	}
}
