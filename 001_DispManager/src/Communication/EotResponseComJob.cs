using System;

namespace DispManager.Communication
{
    /// <summary>
    /// A job whose response counts as complete once the ResponseEot byte sequence has arrived.
    /// Bytes after the sequence are cut off.
    /// </summary>
    public class EotResponseComJob : ComJob
    {
        #region member

        /// <summary>
        /// Search position kept between calls, so each call resumes where the last one stopped as
        /// more bytes arrive. ClearResponse resets it.
        /// </summary>
        private int _indexEotStart;

        private byte[] _responseEot;

        #endregion member

        #region constructor

        public EotResponseComJob(byte[] data)
            : base(data)
        {

        }

        #endregion constructor

        #region properties

        /// <summary>
        /// Erwartete Endmarkierung der Antwort.
        /// Wird diese erhalten wird das Warten auf eine Antwort beendet.
        /// </summary>
        public byte[] ResponseEot
        {
            get
            {
                if (_responseEot == null)
                {
                    // If no marker was set, an empty array is returned.
                    _responseEot = new byte[0];
                }
                return _responseEot;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ResponseEot");
                }
                _responseEot = value;
            }
        }

        #endregion properties

        #region public methods

        /// <summary>
        /// Prüft, ob die aktuell vorhandene Antwort vollständig ist.
        /// </summary>
        public override bool CheckResponseComplete()
        {
            byte[] res = Response;
            bool eotFound = false;

            //Schleife, die die möglichen Startpunkte überprüft, bis ResponseEot gefunden wurde
            //Schleife wird auch unterbrochen, wenn _indexEotStart außerhalb des gültigen Bereichs liegt
            while (_indexEotStart <= res.Length - ResponseEot.Length && _indexEotStart >= 0)
            {
                //Schleife prüft eine Übereinstimmung unter Berücksichtigung des Startpunktes
                for (int i = 0; i < ResponseEot.Length; i++)
                {
                    //wenn der erste Wert keine Übereinstimmung zeigt, muss es danach nicht mehr geprüft werden und wird der Startpunkt um einen erhöht
                    if (i == 0)
                    {
                        _indexEotStart = FindIndex(res, _indexEotStart, ResponseEot[i]);
                        if (_indexEotStart < 0)
                        {
                            // No candidate first byte was found, so the next call continues at the
                            // bytes not yet scanned.
                            _indexEotStart = res.Length;
                            break;
                        }

                        // A candidate was found but the marker cannot fit yet. The position stays
                        // on it so the next call rechecks it once more bytes arrive.
                        if (_indexEotStart + ResponseEot.Length > res.Length)
                        {
                            break;
                        }
                    }
                    else if (res[_indexEotStart + i] != ResponseEot[i])
                    {
                        // Fehlschlag: versuche mit neuem Startpunkt
                        _indexEotStart++;
                        break;
                    }

                    //wenn alles passt, ist Übertragung fertig
                    if (i == ResponseEot.Length - 1)
                    {
                        eotFound = true;
                    }
                }

                if (eotFound)
                {
                    //Erfolg: Endmarkierung gefunden, breche äußere Schleife ab
                    break;
                }
            }

            if (eotFound)
            {
                // Example: marker "$Z" and response "AB$ZX" give a match at 2, and the response is
                // trimmed to the 4 bytes "AB$Z".
                TrimResponse(_indexEotStart + ResponseEot.Length);
            }

            return eotFound;
        }

        public override void ClearResponse()
        {
            base.ClearResponse();
            _indexEotStart = 0;
        }
        #endregion public methods

        #region private methods

        private int FindIndex(byte[] buffer, int startIndex, byte toSearch)
        {
            int i = Array.FindIndex(buffer, startIndex, elem => elem == toSearch);
            return i;
        }

        private void TrimResponse(int length)
        {
            var response = Response;
            if (response.Length > length)
            {
                byte[] result = new byte[length];
                Array.Copy(response, result, length);
                // The override also resets _indexEotStart to 0.
                ClearResponse();

                AddToResponse(result);
            }
        }

        #endregion
    }
}
