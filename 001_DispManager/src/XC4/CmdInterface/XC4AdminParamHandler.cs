/*
 * Builds a named set of administration parameters for a device command interface, grouped under
 * namespaces that start with the "Sys" segment. The constructor checks the two sizes and composes
 * the namespace headers. It then registers per-digit parameters for cell sizes, permutation
 * positions, cell texts and extended info, adds four fixed system parameters, and traces the whole
 * parameter dictionary. The public getters rebuild each key from an enum member, its enum type, an
 * index prefix and a digit, so they only find digits that the constructor loops registered.
 */
using System;

namespace XC4.CmdInterface {
	public class XC4AdminParamHandler : XC4ParamHandler {
		#region Constructor

		/// <summary>
		/// Initialize a XC4AdminParamHandler instance.
		/// </summary>
		/// <param name="permutationPositions"></param>
		/// <param name="numOfCellsDigits"></param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// permutationPositions > MAX_PERMUTATION_DIGITS or
		/// numOfCellsDigits > MAX_NUMCELL_DIGITS
		/// </exception>
		public XC4AdminParamHandler(int permutationPositions, int numOfCellsDigits)
			: base(DELIMITER) {
			// Only upper bounds are checked; zero or a negative count passes and makes the
			// matching loop below run no times.
			if(permutationPositions > MAX_PERMUTATION_DIGITS) {
				throw new ArgumentOutOfRangeException("permutationPositions");
			}
			if(numOfCellsDigits > MAX_NUMCELL_DIGITS) {
				throw new ArgumentOutOfRangeException("numOfCellsDigits");
			}
			// Both properties are the bounds of the loops below, so they must be set before those
			// loops run.
			PermutationPositions = permutationPositions;
			NumOfCellsDigits = numOfCellsDigits;

			// Generate namespace lists
			_headerNumCells = ToNameSpace(new string[] { _sys, _numOfCells });
			// The headers are built before any Init method runs because every indexed registration
			// uses one of them, or a composition of _headerGeneric, as its namespace.
			_headerPermutation = ToNameSpace(new string[] { _sys, _permutation });
			_headerGeneric = ToNameSpace(new string[] { _sys, _generic });

			// Init and add parameter objects
			for(int n = 0; n < NumOfCellsDigits; n++) {
				InitNumCells(n);
			}
			// Example: permutationPositions 2 and numOfCellsDigits 3 give 3 NumCellSize, 2 Pos, 3
			// TextNumCell and 4 InfoExtended indexed registrations, plus 4 fixed ones from
			// InitParams.
			for(int n = 0; n < PermutationPositions; n++) {
				InitPermutation(n);
			}
		
			for(int n = 0; n < NumOfCellsDigits; n++) {
				InitGenericNumCellText(n);
			}
			// The extended info block always has EXTENDED_INFO_DIGITS entries, whatever the
			// constructor arguments are.
			for(int n = 0; n < EXTENDED_INFO_DIGITS; n++) {
				InitGenericInfoExtended(n);
			}

			InitParams();

			// Trace all parameters
			DictTrace(_dictParams);
		}
		#endregion

		#region Public types & constants

		public const int MAX_PERMUTATION_DIGITS = 32;
		public const int MAX_NUMCELL_DIGITS = 10;
		public const int EXTENDED_INFO_DIGITS = 4;
		public const string VAL_FALSE = "false";
		public const string VAL_TRUE = "true";

		public enum NumCellParams { NumCellSize }
		public enum PermutationParams { Pos }
		public enum Params { TotalNumOfCells, IdNumber, EnableDisplay, EnableAmbient }
		public enum GenericNumCellParams { TextNumCell }
		public enum GenericExtendedParams { InfoExtended}

		public const string DELIMITER = ".";
		public const string STRING_TOKEN = "\"";
		public const string TXT_NUM_CELL_NOT_USE = "X";
		#endregion

		#region Public properties

		public int PermutationPositions { get; private set; }
		public int NumOfCellsDigits { get; private set; }

		#endregion

		#region Public methods
		public XC4Parameter GetNumCellParam(XC4AdminParamHandler.NumCellParams param, int digit) {
			// The key uses the same name, enum type, "N" prefix and digit that InitNumCells
			// registered, so a change on either side must be mirrored on the other.
			return _dictParams[GetIndexParamKey(param.ToString(), typeof(XC4AdminParamHandler.NumCellParams), _num, digit)];
		}
        
        public XC4Parameter GetPermutationParam(XC4AdminParamHandler.PermutationParams param, int digit) {
			return _dictParams[GetIndexParamKey(param.ToString(), typeof(XC4AdminParamHandler.PermutationParams), _pos, digit)];
        }

		public XC4Parameter GetParam(XC4AdminParamHandler.Params param) {
			return _dictParams[GetParamKey(param.ToString(), typeof(XC4AdminParamHandler.Params))];
		}

		public XC4Parameter GetGenericNumCellParam(XC4AdminParamHandler.GenericNumCellParams param, int digit) {
			return _dictParams[GetIndexParamKey(param.ToString(), typeof(XC4AdminParamHandler.GenericNumCellParams),
				_num, digit)];
		}

		public XC4Parameter GetGenericExtendedParam(XC4AdminParamHandler.GenericExtendedParams param, int digit) {
			return _dictParams[GetIndexParamKey(param.ToString(), typeof(XC4AdminParamHandler.GenericExtendedParams),
				_extended, digit)];
		}
		#endregion

		#region Init methods
		private void InitNumCells(int digit) {
			string[] paramNames = Enum.GetNames(typeof(XC4AdminParamHandler.NumCellParams));
			// NumCellParams has one member, so only its first name is registered; adding a member
			// to the enum adds no parameter here.
			int i = 0;
			AddDecIndexParam(_headerNumCells, string.Empty, _num, digit, 1,
				paramNames[i++], typeof(XC4AdminParamHandler.NumCellParams));
		}

		private void InitPermutation(int digit) {
			string[] paramNames = Enum.GetNames(typeof(XC4AdminParamHandler.PermutationParams));
			int i = 0;
			AddDecIndexParam(_headerPermutation, string.Empty, _pos, digit, 2, 
				paramNames[i++], typeof(XC4AdminParamHandler.PermutationParams));
		}

		private void InitParams() {
			AddParam(_sys, _totalNumOfCells, 
				Params.TotalNumOfCells.ToString(), typeof(XC4AdminParamHandler.Params));
			AddParam(_sys, _idNumber,
				Params.IdNumber.ToString(), typeof(XC4AdminParamHandler.Params));
			AddParam(_sys, _enableDisplay,
				Params.EnableDisplay.ToString(), typeof(XC4AdminParamHandler.Params));
			AddParam(_sys, _enableAmbient,
				Params.EnableAmbient.ToString(), typeof(XC4AdminParamHandler.Params));
		}

		private void InitGenericNumCellText(int digit) {
			string[] paramNames = Enum.GetNames(typeof(XC4AdminParamHandler.GenericNumCellParams));
			string name = paramNames[0];
			// Cell texts are nested one level below the generic header under the "Txt" segment,
			// while extended info entries use the "Inf" segment.
			string headerComplete = ToNameSpace(new string[]{_headerGeneric, _text});
			AddDecIndexParam(headerComplete, string.Empty, _num, digit, 1, name, 
				typeof(XC4AdminParamHandler.GenericNumCellParams));
		}

		private void InitGenericInfoExtended(int digit) {
			string[] paramNames = Enum.GetNames(typeof(XC4AdminParamHandler.GenericExtendedParams));
			string name = paramNames[0];
			string headerComplete = ToNameSpace(new string[] { _headerGeneric, _info });
			AddDecIndexParam(headerComplete, string.Empty, _extended, digit, 1, name,
				typeof(XC4AdminParamHandler.GenericExtendedParams));
		}
		#endregion

		#region Private constants
		/// <summary>
		/// These are set in the constructor from the name segments below; readonly fields with
		/// initializers are assigned before the constructor body runs, so the segments are ready
		/// there.
		/// </summary>
		private readonly string _headerNumCells, _headerPermutation, _headerGeneric;
		private readonly string _sys = "Sys";
		private readonly string _totalNumOfCells = "TotalNumOfCells";
		private readonly string _numOfCells = "NumOfCells";
		/// <summary>
		/// "N" is the index prefix for both NumCellSize and TextNumCell; the two differ by enum
		/// type and namespace header.
		/// </summary>
		private readonly string _num = "N";
		private readonly string _enableDisplay = "EnableDisplay";
		private readonly string _enableAmbient = "EnableAmbient";
		private readonly string _permutation = "Permutation";
		private readonly string _pos = "Pos";
		private readonly string _idNumber = "IdNumber";
		private readonly string _generic = "Generic";
		private readonly string _text = "Txt";
		private readonly string _info = "Inf";
		private readonly string _extended = "X";
		#endregion
	}
}
