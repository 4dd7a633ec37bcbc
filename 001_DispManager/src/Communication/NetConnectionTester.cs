/*
 * Checks whether a host answers by running the system ping.exe with a given echo count and reading
 * its exit code. The address is kept in a non-null property and checked again on each Ping call
 * before it goes onto a command line.
 */
using System;
using System.Diagnostics;

namespace DispManager.Communication
{
    public class NetConnectionTester
    {
        string _address;

        public string Address
        {
            get { return _address; }
            set 
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _address = value; 
            }
        }

        public NetConnectionTester(string address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            _address = address;
        }

        public bool Ping(int count)
        {
            if (count <= 0)
            {
                throw new ArgumentOutOfRangeException("count <= 0");
            }
            // only a single host name or address may be passed to ping
            if (Address.Length == 0 || Address.StartsWith("-") || Address.StartsWith("/") ||
                Address.IndexOfAny(new char[] { ' ', '\t', '\r', '\n', '"' }) >= 0)
            {
                return false;
            }
            // setup the process to run a command line ping
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = "ping.exe";
            psi.Arguments = String.Format("-n {0} {1}", count, Address);
            psi.CreateNoWindow = true;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            
            // run the process
            Process pr = Process.Start(psi);
            // Output is read to the end before waiting, so a full redirected output pipe cannot
            // block the child while WaitForExit waits for it.
            pr.StandardOutput.ReadToEnd();
            pr.WaitForExit();

            // check if ping was successful
            return pr.ExitCode == 0;
        }
    }
}
