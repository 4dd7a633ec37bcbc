/*
 * Decides when a serial response is complete, where the response may end with any one of several
 * terminator byte sequences. CheckResponseComplete searches the accumulated Response for each
 * terminator in list order. It keeps one resume offset per terminator in _startIndex, so later
 * calls skip bytes already searched. On a match it stores the terminator in DetectedEot and cuts
 * the response right after it. ClearResponse resets the offsets, and _startIndex is sized from
 * ResponseMultiEot on the first check, so the list should be set before checking starts.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace DispManager.Communication
{
    public class MultiEotResponseComJob : ComJob
    {
        List<byte[]> _responseMultiEot = new List<byte[]>();
        byte[] _detectedEot = new byte[0];
        /// <summary>
        /// One resume offset per terminator, created on the first CheckResponseComplete call; its
        /// length stays fixed after that even if ResponseMultiEot is later replaced.
        /// </summary>
        int[] _startIndex;

        public List<byte[]> ResponseMultiEot
        {
            get 
            { 
                return _responseMultiEot; 
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("ResponseMultiEot");
                _responseMultiEot = value; 
            }
        }

        public byte[] DetectedEot
        {
            get
            {
                return _detectedEot;
            }
            set
            {
                // Stores a copy, so later edits to the caller's array do not change the recorded
                // terminator; a null value throws when value.Length is read.
                _detectedEot = new byte[value.Length];
                Array.Copy(value, _detectedEot, value.Length);
            }
        }
                
        public MultiEotResponseComJob(byte[] data)
            : base(data)
        {
        }

        public override bool CheckResponseComplete()
        {
            if (_startIndex == null)
                _startIndex = new int[ResponseMultiEot.Count];

            byte[] response = Response;

            for (int i = 0; i < _startIndex.Length; i++)
            {
                byte[] eot = ResponseMultiEot[i];
                int si = _startIndex[i];

                // A negative k means this terminator is not present from the stored offset onward.
                int k = FindIndex(response, si, eot);
                if (k < 0)
                {
                    // The next search starts eot.Length bytes before the end, so a terminator
                    // split across two reads is still found; with 10 bytes received and a 2-byte
                    // terminator, the next search starts at 8.
                    si = response.Length - eot.Length;
                    si = (si < response.Length) ? si : response.Length - 1;

                    if (si > 0)
                        _startIndex[i] = si;                    
                }
                else
                {
                    // The loop returns at the first hit, so when several terminators are present,
                    // the one earlier in ResponseMultiEot wins.
                    DetectedEot = eot;
                    TrimResponse(k + eot.Length);
                    return true;
                }
            }

            return false;
        }

        public override void ClearResponse()
        {
            base.ClearResponse();
            if(_startIndex != null)
                Array.Clear(_startIndex, 0, _startIndex.Length);
        }
		
		int FindIndex(byte[] buffer, int startIndex, byte[] toSearch)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (toSearch == null)
                throw new ArgumentNullException("toSearch");
            if (startIndex < 0)
                throw new ArgumentException("startIndex <0");

            // An empty terminator matches at the buffer end, so it marks any response complete and
            // nothing is trimmed.
            if (toSearch.Length == 0)
                return buffer.Length;
            if (buffer.Length - startIndex < toSearch.Length)
                return -1;

            int start = Array.FindIndex(buffer, startIndex, elem => elem == toSearch[0]);
            if (start < 0)
                return -1;

            if (buffer.Length - start < toSearch.Length)
                return -1;

            int k = start;
            for (int i = 0; i < toSearch.Length; i++)
            {
                if (buffer[k] == toSearch[i])
                {
                    k++;
                }
                else
                {
                    // On a mismatch, the search restarts one byte after the candidate; with buffer
                    // 0A 0A 0D and terminator 0A 0D, candidate 0 fails, and the retry from 1
                    // returns 1.
                    int nextStart = start + 1;
                    if (nextStart >= buffer.Length)
                        return -1;

                    return FindIndex(buffer, nextStart, toSearch);
                }
            }
            return start;
        }

        void TrimResponse(int length)
        {
            byte[] response = Response;
            if (response.Length > length)
            {
                byte[] buffer = new byte[length];
                Array.Copy(response, buffer, length);

                // The override ClearResponse runs here, so rebuilding the trimmed response also
                // resets every resume offset to 0.
                ClearResponse();
                AddToResponse(buffer);
            }
        }
    }
}
