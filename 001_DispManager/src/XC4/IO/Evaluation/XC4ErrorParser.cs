using System;
using System.Text;

namespace XC4.IO.Evaluation
{
	internal class XC4ErrorParser
	{
		//=========================================================================
		//  Public members
		//=========================================================================

		// Error text
		public string Error
		{
			get;
			private set;
		}

		// Constructor
		public XC4ErrorParser()
		{
			Error = "";
		}

		// Parse a <XC4Error> answer.
		public bool Parse(string error)
		{
			if(error == null)
			{
				throw new ArgumentNullException("error");
			}

			// Trim leading line breaks
			error = error.TrimStart(DELIMITER.ToCharArray());

			// Split the answer into lines
			string[] errMsg = error.Split(DELIMITER.ToCharArray());

			// The id match ignores case, so "error(s):" is accepted as well; the id must fill the
			// whole first line.
			if(errMsg[0].ToLower() != ERROR_ID.ToLower())
			{
				// The answer does not start with the <XC4Error> id
				return false;
			}

			// Remove the error id
			StringBuilder errBuf = new StringBuilder();
			// Splitting "\r\n" by its characters leaves an empty entry between CR and LF, so empty
			// entries are skipped here.
			for(int i=1; i < errMsg.Length; i++)
			{
				if(errMsg[i] == "")
				{
					continue;
				}

				errBuf.Append(errMsg[i]);
				errBuf.Append(ERR_MSG_DELIMITER);
			}

			// Each kept line ends in CRLF; for "ERROR(S):\r\nA\r\nB" Error becomes "A\r\nB\r\n".
			// Error keeps its old text when Parse returns false.
			Error = errBuf.ToString();

			return true;
		}



		//=========================================================================
        //  Member data
		//=========================================================================
		
		// Constants
		private const string DELIMITER = "\r\n";
		private const string ERROR_ID = "ERROR(S):";
		private const string ERR_MSG_DELIMITER = "\r\n";
	}
}
