using System;
using System.Threading;
using System.Collections.Generic;

using XC4.IO.Evaluation;
using XC4.CmdInterface;


namespace DispManager.Communication
{
	/// <summary>
	/// Represents communication protocol extension to the basic CPU PC interface.
	/// </summary>
	internal class XC4CpuComProtocolEx : ComProtocolExBase
	{
		private const string EOT = "\r\n";
		private XC4ParamReader _paramReader;
		
		// COM job list for the preparation of configurations (DE/EN) 
		private List<ComJob> _prepareConfigComJobs = new List<ComJob>();

        // COM job list for the completion of configurations (DE/EN)
		private List<ComJob> _completeConfigComJobs = new List<ComJob>();

        // COM job list for cmd list 
		private List<ComJob> _cmdListComJobs = new List<ComJob>();

        // COM job list for ALL COM jobs
		private List<ComJob> _comJobs = new List<ComJob>();
		
		// XC4 error parser
		private XC4ErrorParser _errParser = new XC4ErrorParser();

		private List<string> _cmdList = new List<string>();
		private List<XC4Error> _errList = new List<XC4Error>();
		private List<XC4ReadParam> _xc4ParamList = new List<XC4ReadParam>();


		/// <summary>
		/// Constructs an object.
		/// </summary>
		public XC4CpuComProtocolEx()
		{
			// Send is the default mode. The preamble does not depend on the mode, so it is built
			// only once, here.
			TransferMode = TransferMode.Send;
			InitPrepareConfigComJobs();
			ParamReader = new XC4ParamReader(new string[] 
            {
                XC4CpuCmdList.cmdGet.Name,
	            XC4CpuCmdList.cmdSys.Name,
	            XC4CpuCmdList.cmdShow.Name,
	            XC4CpuCmdList.cmdTime.Name,
	            XC4CpuCmdList.cmdDate.Name
            });
		}


		public List<string> CmdList
		{
			get { return _cmdList; }
			set { _cmdList = value; }
		}


		public List<XC4Error> ErrList
		{
			get { return _errList; }
		}


		public List<XC4ReadParam> ParamList
		{
			get { return _xc4ParamList; }
		}
		
		
		public XC4ParamReader ParamReader
		{
			get{ return _paramReader; }
			set
			{
				if (value == null)
				{
					// The reader cannot be null, because ValidateReceiveResponse calls it without
					// a null check.
					throw new ArgumentNullException("ParamReader");
				}
				
				_paramReader = value;
			}
		}
		
		
		protected override void SetComChannelsHook()
		{
			ComChannels[0].PacketSize = PacketSize;   
			// Errors and read values are cleared before a new job list is built, so results from
			// an earlier transfer never mix with this one.
			_errList.Clear();
			_xc4ParamList.Clear();     
			// The postamble is rebuilt for every transfer because its content depends on
			// TransferMode. Send adds save and terminate; Receive adds exit.
			InitCompleteConfigComJobs();
			ComChannels[0].JobList = CreateComJobList();
			ProgressAvailable = true;
		}

		
		#region ComJobDispatcher Event Handler
		
		protected override void ComJobDispatcher_FinishedHook
                (object sender)
		{
			// check for error 
			if (ComChannels[0].Error != ComJobError.OK)
            {
                // After a channel error the jobs may have no complete replies, so validation is
                // skipped and Result is left unchanged.
                return;
            }
			
			// change of job and validate response 
			if (TransferMode == TransferMode.Send)
			{
				Result = ValidateSendResponse();
			}
			else if (TransferMode == TransferMode.Receive)
			{
				Result = ValidateReceiveResponse();
			}
			else
			{
				throw new NotSupportedException("TransferMode");
			}
		}
		
		
		protected override void ComJobDispatcher_TimedOut
                (object sender, 
                ComJobDispatcherArgs e)
        {
			// get dispatcher
			ComJobDispatcher dispatcher = (ComJobDispatcher)sender;			
            MultiEotResponseComJob multiJob = e.ComJob as MultiEotResponseComJob;

			// decode last job
			string cmd;
			string response;
			DecodeComJob(multiJob, out cmd, out response);
			
			// add error message 
			AddError(cmd, "Timeout");
		}
		
		#endregion
		
		
		/// <summary>
		/// Creates a list of all COM jobs.
		/// </summary>
		/// <returns>COM job list.</returns>
		private List<ComJob> CreateComJobList()
		{

			// reset list of command COM jobs
			_cmdListComJobs.Clear();

			// create list of COM jobs
			List<ComJob> jobList = new List<ComJob>();
			
			// add pre-amble	
			jobList.AddRange(_prepareConfigComJobs);
			
			// create COM jobs from CmdList
			foreach (string command in CmdList)
			{
				byte[] data = System.Text.Encoding.GetEncoding(_codePage).
                    GetBytes(command + EOT);
				MultiEotResponseComJob comJob = new MultiEotResponseComJob(data);
				comJob.ResponseToutms = ResponseToutms;
				// Each user command finishes only when the echo-off prompt arrives, because echo
				// is switched off in the preamble. Replies are matched by this terminator and not
				// by content.
				comJob.ResponseMultiEot.Add(System.Text.Encoding.GetEncoding(_codePage).
                    GetBytes(XC4CpuCmdList.RxEchoOffEot));
				
				_cmdListComJobs.Add(comJob);
			}

			// add command and param				
			jobList.AddRange(_cmdListComJobs);
			
			// add post-amble
			jobList.AddRange(_completeConfigComJobs);
			
			// keep all job 
			_comJobs = jobList;
			return jobList;
		}
		
		
		/// <summary>
		/// Initializes preparation for configuration (DE/EN) 
		/// </summary>
		private void InitPrepareConfigComJobs()
		{
			_prepareConfigComJobs.Clear();

			// monitor
			MultiEotResponseComJob comJobMonitor = 
                ToMultiEotResponseComJob(
                    XC4CpuCmdList.cmdMonitor,
                    new string[] { "?:", XC4CpuCmdList.RxEchoOffEot });
			_prepareConfigComJobs.Add(comJobMonitor);
			
			// echo
			XC4CpuCmdList.cmdEcho.Args = new string[] { "off" };
			MultiEotResponseComJob comJobEcho = 
                ToMultiEotResponseComJob(
                    XC4CpuCmdList.cmdEcho,
                    new string[] { XC4CpuCmdList.RxEchoOffEot });	
			_prepareConfigComJobs.Add(comJobEcho);
			
			// admin
			XC4CpuCmdList.cmdAdmin.Args = new string[] { "off"};
			MultiEotResponseComJob comJobAdmin = 
                ToMultiEotResponseComJob(
                    XC4CpuCmdList.cmdAdmin,
                    new string[] { XC4CpuCmdList.RxEchoOffEot });
			_prepareConfigComJobs.Add(comJobAdmin);	
			
			// prefix
			XC4CpuCmdList.cmdPrefix.Args = new string[] { "." };
			MultiEotResponseComJob comJobPrefix = 
                ToMultiEotResponseComJob(
                    XC4CpuCmdList.cmdPrefix,
                    new string[] { XC4CpuCmdList.RxEchoOffEot });
			_prepareConfigComJobs.Add(comJobPrefix);	
		}
		
		
		/// <summary>
		/// Initializes completition of configurations (DE/EN) 
		/// </summary>
		private void InitCompleteConfigComJobs()
		{
			_completeConfigComJobs.Clear();
			
			if (TransferMode == TransferMode.Send)
			{
                // save config to flash
                XC4CpuCmdList.cmdSave.Args = new string[] { "on" };
                MultiEotResponseComJob comJobSave =
                    ToMultiEotResponseComJob(
                        XC4CpuCmdList.cmdSave,
                        new string[] { XC4CpuCmdList.RxEchoOffEot });
                _completeConfigComJobs.Add(comJobSave);
			}
			
			// reset Echo mode 
			XC4CpuCmdList.cmdEcho.Args = new string[] { "on" };
			MultiEotResponseComJob comJobEcho = 
                ToMultiEotResponseComJob(
                    XC4CpuCmdList.cmdEcho,
                    new string[] { "?:"} );
			_completeConfigComJobs.Add(comJobEcho);

			if (TransferMode == TransferMode.Send)
			{
				// terminate
				MultiEotResponseComJob comJobTerminate = 
                    ToMultiEotResponseComJob(
                        XC4CpuCmdList.cmdTerminate,
                        new string[] { EOT });
				_completeConfigComJobs.Add(comJobTerminate);
			}
			else if (TransferMode == TransferMode.Receive)
			{
				// exit
				MultiEotResponseComJob comJobExit = 
                    ToMultiEotResponseComJob(
                        XC4CpuCmdList.cmdExit,
                        new string[] { EOT });
				_completeConfigComJobs.Add(comJobExit);				
			}
			else
			{
				throw new NotSupportedException("TransferMode");
			}
		}
		
		
		/// <summary>
		/// Converts the specified DIPLOS command to a "multiple EOT response" COM job with 
		/// data to send and a response to receive.
		/// </summary>
		/// <param name="xc4Cmd">The specified DIPLOS command to convert.</param>
		/// <param name="multiEot">Array of multiple EOT.</param>
		/// <returns>A "multiple EOT response" COM job.</returns>
		private MultiEotResponseComJob ToMultiEotResponseComJob
                (XC4Command xc4Cmd, string[] multiEot)
		{
			byte[] data = System.Text.Encoding.GetEncoding(_codePage).
                GetBytes(xc4Cmd.Format() + EOT);
			
			MultiEotResponseComJob comJob = new MultiEotResponseComJob(data);
			foreach(string eot in multiEot)
			{
				comJob.ResponseMultiEot.Add(System.Text.Encoding.GetEncoding(_codePage).
                                            GetBytes(eot));
			}			
			comJob.ResponseToutms = ResponseToutms;			
			return comJob;
		}
		
		
		/// <summary>
		/// Converts the specified DIPLOS command to a "no EOT response" COM job with data 
		/// to send and no response to receive.
		/// </summary>
		/// <param name="xc4Cmd">The specified DIPLOS command to convert.</param>
		/// <returns>A "no response" COM job.</returns>
		private NoResponseComJob ToNoResponseComJob(XC4Command xc4Cmd)
		{
			byte[] data = System.Text.Encoding.GetEncoding(_codePage).
                GetBytes(xc4Cmd.Format() + EOT);
			
			NoResponseComJob comJob = new NoResponseComJob(data);
			
			return comJob;
		}
		

		/// <summary>
		/// Validates responses after sending.
		/// </summary>
		/// <returns>Returns transfer results record.</returns>
		private TransferResult ValidateSendResponse()
		{
			// check pre-amble
			ValidatePrepareConfigResponse();
			
			// check command responses 
			string command;
            string response;
            foreach (ComJob job in _cmdListComJobs)
			{
                MultiEotResponseComJob multiJob = job as MultiEotResponseComJob;
                DecodeComJob(multiJob, out command, out response);
				// In send mode replies are only checked for errors; no parameters are collected.
				if (_errParser.Parse(response))
				{
					// add error
					AddError(command, _errParser.Error);
				}
			}			

			// check post-amble
			ValidateCompleteConfigResponse();
			
			// check error list here
			if (_errList.Count != 0)
			{
				return TransferResult.TxAckErr;
			}
			
			// this is success
			return TransferResult.Success;
		}
		
		
		/// <summary>
		/// Validates responses after receiving.
		/// </summary>
		/// <returns>Returns transfer results record.</returns>
		private TransferResult ValidateReceiveResponse()
		{
			// check pre-amble
            ValidatePrepareConfigResponse();

            // check command responses 
            string command;
            string response;
            foreach (ComJob job in _cmdListComJobs)
			{
                MultiEotResponseComJob multiJob = job as MultiEotResponseComJob;
                DecodeComJob(multiJob, out command, out response);
				if (_errParser.Parse(response))
				{
					// add error
					AddError(command, _errParser.Error);
				}
				else if (_paramReader.Parse(command, response))
				{
					_xc4ParamList.Add(_paramReader.Param);
				}
			}			

			// check post-amble
			ValidateCompleteConfigResponse();

			// check error list here
			if (_errList.Count != 0)
			{
                // Special handling
                // If only "show" commands have error, 
                // this is the case, read that partial commands set.
                //
                if (IsOnlyShowCmdErr(_errList))
                {
                    return TransferResult.Success;
                }
                else
                {
                    return TransferResult.TxAckErr;
                }
			}
			
			// this is success
			return TransferResult.Success;
		}
		
		
		/// <summary>
		/// Validates responses after pre-amble.
		/// </summary>
		/// <returns>Returns true if the error list is empty.</returns>
		private bool ValidatePrepareConfigResponse()
		{
			// check pre-amble
			string command;
            string response;
            foreach (ComJob job in _prepareConfigComJobs)
			{
                MultiEotResponseComJob multiJob = job as MultiEotResponseComJob;
                DecodeComJob(multiJob, out command, out response);
				// The monitor command's reply is never checked for errors, because that job also
				// ends on "?:" and its reply is not treated as a failure here. The echo, admin and
				// prefix replies are still checked.
				if (command != XC4CpuCmdList.cmdMonitor.Name && _errParser.Parse(response))
				{
					// add error
					AddError(command, _errParser.Error);
				}
			}

            return (_errList.Count == 0);
		}
		
		
		/// <summary>
		/// Validates responses after post-amble.
		/// </summary>
		/// <returns>Returns true if the error list is empty.</returns>
		private bool ValidateCompleteConfigResponse()
		{						
			// check post-amble
			string command;
            string response;
            foreach (ComJob job in _completeConfigComJobs)
			{
                MultiEotResponseComJob multiJob = job as MultiEotResponseComJob;
                DecodeComJob(multiJob, out command, out response);
				if (_errParser.Parse(response))
				{
					// add error
					AddError(command, _errParser.Error);
				}
			}
			
			return (_errList.Count == 0);
		}
		
		
		/// <summary>
        /// Decodes Command &amp; Response.
		/// </summary>
        /// <param name="comJob">The multi EOT COM job.</param>
		/// <param name="cmd">A command string</param>
		/// <param name="response">A response string.</param>
        private void DecodeComJob(MultiEotResponseComJob comJob, out string cmd, out string response)
		{
			cmd = System.Text.Encoding.GetEncoding(_codePage).GetString(comJob.Data);
            // Trims CR and LF characters from the end of the sent text so that error entries and
            // parameter lookups use the bare command. Any trailing CR or LF is removed, not just
            // the exact EOT pair.
            cmd = cmd.TrimEnd(EOT.ToCharArray());

            byte[] detectedEot = comJob.DetectedEot;
            // Strips the detected terminator from the end of the reply, so the parsers never see
            // the EOT bytes. This assumes the job recorded a terminator; a job that never
            // completed has no detected EOT to subtract.
            response = System.Text.Encoding.GetEncoding(_codePage).
                                    GetString(comJob.Response, 0, comJob.Response.Length - detectedEot.Length);
		}
	
		
		private void AddError(string cmd, string errMsg)
		{			
			XC4Error err = new XC4Error(cmd, errMsg);
			_errList.Add(err);
		}


		private bool IsOnlyShowCmdErr(List<XC4Error> errList)
		{
			int cmdPos;

			foreach (XC4Error err in errList)
			{
				cmdPos = err.Cmd.IndexOf(XC4CpuCmdList.cmdShow.Name, 0);
		
				// Errors count as "show" errors only when the command text begins with the show
				// name (position 0), so a show command that carries a prefix or leading space
				// makes the read fail. An empty error list returns true.
				if (cmdPos != 0)
				{
					return false;
				}
			}

			return true;
		}
	}
}
