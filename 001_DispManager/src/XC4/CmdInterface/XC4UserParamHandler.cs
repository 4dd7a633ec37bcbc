namespace XC4.CmdInterface
{
    using System;

    /// <summary>
    /// Provides handshake features for user parameter commands.
    /// </summary>
    public class XC4UserParamHandler : XC4ParamHandler
    {
        /// <summary>
        /// Maximum number of events.
        /// </summary>
        public const int MAX_E_FIELDS = 12;

        /// <summary>
        /// Maximum number of display fields.
        /// </summary>
        public const int MAX_D_FIELDS = 10;

        /// <summary>
        /// Maximum number of S0 channels.
        /// </summary>
        public const int MAX_S0_CHANNELS = 2;

        /// <summary>
        /// Maximum number of arithmetic modules.
        /// </summary>
        public const int MAX_CALC_ARITHMETIC_MODULES = 3;

        /// <summary>
        /// Maximum number of fixed values.
        /// </summary>
        public const int MAX_CALC_FIX_MODULES = 2;

        /// <summary>
        /// S0 reader type.
        /// </summary>
        public const int READER_TYPE_S0 = 0;

        /// <summary>
        /// Value position reader type.
        /// </summary>
        public const int READER_TYPE_FIXED_VALUE_POSITION = 1;

        /// <summary>
        /// Dot position if undefined.
        /// </summary>
        public const int DOT_POSITION_NONE = 0xFF;

        /// <summary>
        /// No dot displayed.
        /// </summary>
        public const int DOT_MASK_NO_DOT = 0;

        /// <summary>
        /// Baudrate for external ports.
        /// </summary>
        public const int DEF_EXT_BAUDRATE = 9600;

        /// <summary>
        /// Baudrate for internal ports.
        /// </summary>
        public const int DEF_INT_BAUDRATE = 38400;

        /// <summary>
        /// Port number of RS-232 interface.
        /// </summary>
        public const int RS232_PORT = 0;

        /// <summary>
        /// Port number of first RS-485 interface.
        /// </summary>
        public const int RS485_PORT1 = 1;

        /// <summary>
        /// Port number of second RS-485 interface.
        /// </summary>
        public const int RS485_PORT2 = 2;

        /// <summary>
        /// Port number of internal serial interface.
        /// </summary>
        public const int INTERNAL_SER_PORT = 3;

        /// <summary>
        /// Default energy multiplier.
        /// </summary>
        public const int DEF_ENERGY_MULT = 1000;

        /// <summary>
        /// Default value.
        /// </summary>
        public const string VAL_FALSE = "false";

        /// <summary>
        /// Default value.
        /// </summary>
        public const string VAL_TRUE = "true";

        /// <summary>
        /// Undefined input channel.
        /// </summary>
        public const int CHANNEL_UNDEF = -1;

        /// <summary>
        /// Marks the start and end of a string.
        /// </summary>
        public const string STRING_TOKEN = @"""";

        /// <summary>
        /// Reader ignore character.
        /// </summary>
        public const string READER_IGNORE = "'";

        /// <summary>
        /// No event associated.
        /// </summary>
        public const int EVENT_NONE = 0;

        /// <summary>
        /// S0 channel 0 event.
        /// </summary>
        public const int EVENT_S0_CHANNEL_0 = 1;

        /// <summary>
        /// S0 channel 1 event.
        /// </summary>
        public const int EVENT_S0_CHANNEL_1 = 2;

        /// <summary>
        /// RTC Sec event.
        /// </summary>
        public const int EVENT_SECOND_OF_MINUTE = 3;

        /// <summary>
        /// RTC Min event.
        /// </summary>
        public const int EVENT_MINUTE_OF_HOUR = 4;

        /// <summary>
        /// RTC Hour event.
        /// </summary>
        public const int EVENT_HOUR_OF_DAY = 5;

        /// <summary>
        /// RTC Day event.
        /// </summary>
        public const int EVENT_DAY_OF_MONTH = 6;

        /// <summary>
        /// RTC Month event.
        /// </summary>
        public const int EVENT_MONTH_OF_YEAR = 7;

        /// <summary>
        /// RTC Year event.
        /// </summary>
        public const int EVENT_YEAR = 8;

        /// <summary>
        /// S0 counter mode energy bias or power.
        /// </summary>
        public const int S0_COUNTER_MODE_BOTH = 0;

        /// <summary>
        /// S0 counter mode energy bias.
        /// </summary>
        public const int S0_COUNTER_MODE_ENERGY_BIAS = 1;

        /// <summary>
        /// S0 counter mode power.
        /// </summary>
        public const int S0_COUNTER_MODE_POWER = 2;

        /// <summary>
        /// S0 counter mode energy.
        /// </summary>
        public const int S0_COUNTER_MODE_ENERGY = 3;

        /// <summary>
        /// Time span mode disabled.
        /// </summary>
        public const int TS_MODE_NONE = 0;

        /// <summary>
        /// Time span mode countdown to 0.
        /// </summary>
        public const int TS_MODE_COUNTDOWN_TO_0 = 1;

        /// <summary>
        /// Time span mode countdown from 0.
        /// </summary>
        public const int TS_MODE_COUNTDOWN_FROM_0 = 2;

        /// <summary>
        /// Auto intensity adapting mode.
        /// </summary>
        public const int TXT_ATTRB_BRIGHTNESS_0 = 0;

        /// <summary>
        /// Constant brightness mode.
        /// </summary>
        public const int TXT_ATTRB_BRIGHTNESS_1 = 1;

        /// <summary>
        /// Constant brightness mode.
        /// </summary>
        public const int TXT_ATTRB_BRIGHTNESS_2 = 2;

        /// <summary>
        /// Constant brightness mode.
        /// </summary>
        public const int TXT_ATTRB_BRIGHTNESS_3 = 3;

        /// <summary>
        /// Blinking mode 0.
        /// </summary>
        public const int TXT_ATTRB_BRIGHTNESS_PULSE_0 = 4;

        /// <summary>
        /// Blinking mode 1.
        /// </summary>
        public const int TXT_ATTRB_BRIGHTNESS_PULSE_1 = 5;

        /// <summary>
        /// Flickering mode 0.
        /// </summary>
        public const int TXT_ATTRB_BRIGHTNESS_FLASH_0 = 6;

        /// <summary>
        /// Flickering mode 1.
        /// </summary>
        public const int TXT_ATTRB_BRIGHTNESS_FLASH_1 = 7;

        /// <summary>
        /// Flickering mode 2.
        /// </summary>
        public const int TXT_ATTRB_BRIGHTNESS_FLASH_2 = 8;

        /// <summary>
        /// Optional prolog and epilog.
        /// </summary>
        public const int TXT_ATTRB_PROLOG_EPILOG_OFF = 9;

        /// <summary>
        /// Math operation add.
        /// </summary>
        public const int MATHOP_ADD = 0;

        /// <summary>
        /// Math operation subtract.
        /// </summary>
        public const int MATHOP_SUB = 1;

        /// <summary>
        /// Math operation multiply.
        /// </summary>
        public const int MATHOP_MULT = 2;

        /// <summary>
        /// Math operation divide.
        /// </summary>
        public const int MATHOP_DIV = 3;

        /// <summary>
        /// Math operation add, but left operand won't be invalidated if it has a lower priority.
        /// </summary>
        public const int MATHOP_ADD_WEAK = 4;

        /// <summary>
        /// Math operation subtract, but left operand won't be invalidated if it has a lower priority.
        /// </summary>
        public const int MATHOP_SUB_WEAK = 5;

        /// <summary>
        /// Math operation minimum.
        /// </summary>
        public const int MATHOP_MIN = 6;

        /// <summary>
        /// Math operation maximum.
        /// </summary>
        public const int MATHOP_MAX = 7;

        /// <summary>
        /// Weird XC4 character to refuse characters if inside an S0 reader.
        /// </summary>
        public static readonly char[] READER_DEF_IGNORE = new char[] { '0', ' ' };

        /// <summary>
        /// Dot delimiter for separating the name.
        /// </summary>
        private const string DELIMITER = ".";

        /// <summary>
        /// Quote.
        /// </summary>
        private const string QUOTE = "'";

        /// <summary>
        /// Header OutField.
        /// </summary>
        private readonly string _headerOutField;

        /// <summary>
        /// Header evaluation field.
        /// </summary>
        private readonly string _headerEvalField;

        /// <summary>
        /// Header reader.
        /// </summary>
        private readonly string _headerRdr;

        /// <summary>
        /// Header reader syntax.
        /// </summary>
        private readonly string _headerRdrSynt;

        /// <summary>
        /// Header S0 reader.
        /// </summary>
        private readonly string _headerS0;

        /// <summary>
        /// Header calculator.
        /// </summary>
        private readonly string _headerCalc;

        /// <summary>
        /// Header EOD.
        /// </summary>
        private readonly string _headerEod;

        /// <summary>
        /// Header reflection.
        /// </summary>
        private readonly string _headerReflection;

        /// <summary>
        /// Header real time clock.
        /// </summary>
        private readonly string _headerRtc;

        /// <summary>
        /// Extended scaling naming.
        /// </summary>
        private readonly string[] _extScalingNaming;

        /// <summary>
        /// Standard scaling naming.
        /// </summary>
        private readonly string[] _stdScalingNaming;

        /// <summary>
        /// Conversion naming.
        /// </summary>
        private readonly string[] _conversionNaming;

        /// <summary>
        /// S0 channel naming.
        /// </summary>
        private readonly string[] _s0ChannelNaming;

        /// <summary>
        /// XC4.
        /// </summary>
        private readonly string _XC4 = "XC4";

        /// <summary>
        /// Out.
        /// </summary>
        private readonly string _out = "Out";

        /// <summary>
        /// Field.
        /// </summary>
        private readonly string _field = "Field";

        /// <summary>
        /// Scf.
        /// </summary>
        private readonly string _scf = "Scf";

        /// <summary>
        /// Offset.
        /// </summary>
        private readonly string _offset = "Offset";

        /// <summary>
        /// ShiftNum.
        /// </summary>
        private readonly string _shiftNum = "ShiftNum";

        /// <summary>
        /// ScaleFactor.
        /// </summary>
        private readonly string _scaleFactor = "ScaleFactor";

        /// <summary>
        /// D.
        /// </summary>
        private readonly string _display = "D";

        /// <summary>
        /// Conversion.
        /// </summary>
        private readonly string _conversion = "Conversion";

        /// <summary>
        /// IntensityMode.
        /// </summary>
        private readonly string _intensityMode = "IntensityMode";

        /// <summary>
        /// IsLeftAligned.
        /// </summary>
        private readonly string _isLeftAligned = "IsLeftAligned";

        /// <summary>
        /// DotPosition.
        /// </summary>
        private readonly string _dotPosition = "DotPosition";

        /// <summary>
        /// DotMask.
        /// </summary>
        private readonly string _dotMask = "DotMask";

        /// <summary>
        /// MinLength.
        /// </summary>
        private readonly string _minLength = "MinLength";

        /// <summary>
        /// MinNumOfDigits.
        /// </summary>
        private readonly string _minNumOfDigits = "MinNumOfDigits";

        /// <summary>
        /// InputChannel.
        /// </summary>
        private readonly string _inputChannel = "InputChannel";

        /// <summary>
        /// Prolog.
        /// </summary>
        private readonly string _prolog = "Prolog";

        /// <summary>
        /// Epilog.
        /// </summary>
        private readonly string _epilog = "Epilog";

        /// <summary>
        /// TxtAttr.
        /// </summary>
        private readonly string _txtAttribute = "TxtAttr";

        /// <summary>
        /// Comment.
        /// </summary>
        private readonly string _comment = "Comment";

        /// <summary>
        /// Timeout.
        /// </summary>
        private readonly string _timeout = "Timeout";

        /// <summary>
        /// NoDataText.
        /// </summary>
        private readonly string _noDataTxt = "NoDataText";

        /// <summary>
        /// NoDataChar.
        /// </summary>
        private readonly string _noDataChar = "NoDataChar";

        /// <summary>
        /// InvalidValue.
        /// </summary>
        private readonly string _invalidVal = "InvalidValue";

        /// <summary>
        /// DefaultValue.
        /// </summary>
        private readonly string _defaultVal = "DefaultValue";

        /// <summary>
        /// Rdr.
        /// </summary>
        private readonly string _reader = "Rdr";

        /// <summary>
        /// Type.
        /// </summary>
        private readonly string _type = "Type";

        /// <summary>
        /// Syntax.
        /// </summary>
        private readonly string _syntax = "Syntax";

        /// <summary>
        /// CheckStart.
        /// </summary>
        private readonly string _checkStart = "CheckStart";

        /// <summary>
        /// E.
        /// </summary>
        private readonly string _evaluation = "E";

        /// <summary>
        /// ValuePosition.
        /// </summary>
        private readonly string _valuePosition = "ValuePosition";

        /// <summary>
        /// TextWidth.
        /// </summary>
        private readonly string _textWidth = "TextWidth";

        /// <summary>
        /// Fraction.
        /// </summary>
        private readonly string _fraction = "Fraction";

        /// <summary>
        /// EndOfInput.
        /// </summary>
        private readonly string _endOfInput = "EndOfInput";

        /// <summary>
        /// StartOfInput.
        /// </summary>
        private readonly string _startOfInput = "StartOfInput";

        /// <summary>
        /// Comma.
        /// </summary>
        private readonly string _comma = "Comma";

        /// <summary>
        /// DecimalPoint.
        /// </summary>
        private readonly string _decimalPoint = "DecimalPoint";

        /// <summary>
        /// Ignore.
        /// </summary>
        private readonly string _ignore = "Ignore";

        /// <summary>
        /// S0.
        /// </summary>
        private readonly string _s0Interface = "S0";

        /// <summary>
        /// C.
        /// </summary>
        private readonly string _s0Channel = "C";

        /// <summary>
        /// EnergyMult.
        /// </summary>
        private readonly string _energyMult = "EnergyMult";

        /// <summary>
        /// Latency.
        /// </summary>
        private readonly string _latency = "Latency";

        /// <summary>
        /// Lo.
        /// </summary>
        private readonly string _lo = "Lo";

        /// <summary>
        /// Hi.
        /// </summary>
        private readonly string _hi = "Hi";

        /// <summary>
        /// PowerTimeout.
        /// </summary>
        private readonly string _powerTimeout = "PowerTimeout";

        /// <summary>
        /// UpdateCycle.
        /// </summary>
        private readonly string _updateCycle = "UpdateCycle";

        /// <summary>
        /// Inverted.
        /// </summary>
        private readonly string _inverted = "Inverted";

        /// <summary>
        /// Enable.
        /// </summary>
        private readonly string _enable = "Enable";

        /// <summary>
        /// Invalidate.
        /// </summary>
        private readonly string _invalidate = "Invalidate";

        /// <summary>
        /// Events.
        /// </summary>
        private readonly string _events = "Events";

        /// <summary>
        /// Count.
        /// </summary>
        private readonly string _count = "Count";

        /// <summary>
        /// Reset.
        /// </summary>
        private readonly string _reset = "Reset";

        /// <summary>
        /// Mode.
        /// </summary>
        private readonly string _mode = "Mode";

        /// <summary>
        /// Channels.
        /// </summary>
        private readonly string _channels = "Channels";

        /// <summary>
        /// Energy.
        /// </summary>
        private readonly string _energy = "Energy";

        /// <summary>
        /// Power.
        /// </summary>
        private readonly string _power = "Power";

        /// <summary>
        /// BaudRate.
        /// </summary>
        private readonly string _baudRate = "BaudRates";

        /// <summary>
        /// COMA.
        /// </summary>
        private readonly string _comA = "COMA";

        /// <summary>
        /// COMB.
        /// </summary>
        private readonly string _comB = "COMB";

        /// <summary>
        /// COMC.
        /// </summary>
        private readonly string _comC = "COMC";

        /// <summary>
        /// PortNum.
        /// </summary>
        private readonly string _portNum = "PortNum";

        /// <summary>
        /// Brightness.
        /// </summary>
        private readonly string _brightness = "Brightness";

        /// <summary>
        /// AutoMode.
        /// </summary>
        private readonly string _autoMode = "AutoMode";

        /// <summary>
        /// LowerThr.
        /// </summary>
        private readonly string _lowerThr = "LowerThr";

        /// <summary>
        /// UpperThr.
        /// </summary>
        private readonly string _upperThr = "UpperThr";

        /// <summary>
        /// MaxIntensity.
        /// </summary>
        private readonly string _maxIntens = "MaxIntensity";

        /// <summary>
        /// MinIntensity.
        /// </summary>
        private readonly string _minIntens = "MinIntensity";

        /// <summary>
        /// DefIntensity.
        /// </summary>
        private readonly string _defIntens = "DefIntensity";

        /// <summary>
        /// Simulation.
        /// </summary>
        private readonly string _simulation = "Simulation";

        /// <summary>
        /// Low.
        /// </summary>
        private readonly string _low = "Low";

        /// <summary>
        /// High.
        /// </summary>
        private readonly string _high = "High";

        /// <summary>
        /// Delay.
        /// </summary>
        private readonly string _delay = "Delay";

        /// <summary>
        /// EnaCOMACTS.
        /// </summary>
        private readonly string _enaComACts = "EnaCOMACTS";

        /// <summary>
        /// EnaCOMARTS.
        /// </summary>
        private readonly string _enaComARts = "EnaCOMARTS";

        /// <summary>
        /// Calc.
        /// </summary>
        private readonly string _calc = "Calc";

        /// <summary>
        /// A.
        /// </summary>
        private readonly string _add = "A";

        /// <summary>
        /// Enable.
        /// </summary>
        private readonly string _enabled = "Enable";

        /// <summary>
        /// Result.
        /// </summary>
        private readonly string _resultChan = "Result";

        /// <summary>
        /// Right.
        /// </summary>
        private readonly string _rightChan = "Right";

        /// <summary>
        /// Left.
        /// </summary>
        private readonly string _leftChan = "Left";

        /// <summary>
        /// MathOp.
        /// </summary>
        private readonly string _mathOp = "MathOp";

        /// <summary>
        /// F.
        /// </summary>
        private readonly string _fix = "F";

        /// <summary>
        /// Value.
        /// </summary>
        private readonly string _value = "Value";

        /// <summary>
        /// EOD.
        /// </summary>
        private readonly string _eod = "EOD";

        /// <summary>
        /// Source.
        /// </summary>
        private readonly string _source = "Source";

        /// <summary>
        /// Channel.
        /// </summary>
        private readonly string _channel = "Channel";

        /// <summary>
        /// Event.
        /// </summary>
        private readonly string _event = "Event";

        /// <summary>
        /// Reflection.
        /// </summary>
        private readonly string _reflection = "Reflection";

        /// <summary>
        /// Format.
        /// </summary>
        private readonly string _format = "Format";

        /// <summary>
        /// SendCycle.
        /// </summary>
        private readonly string _sendCycle = "SendCycle";

        /// <summary>
        /// RTC.
        /// </summary>
        private readonly string _rtc = "RTC";

        /// <summary>
        /// TZ.
        /// </summary>
        private readonly string _tzOffset = "TZ";

        /// <summary>
        /// DST.
        /// </summary>
        private readonly string _dstOffset = "DST";

        /// <summary>
        /// Sec.
        /// </summary>
        private readonly string _sec = "Sec";

        /// <summary>
        /// Min.
        /// </summary>
        private readonly string _min = "Min";

        /// <summary>
        /// Hour.
        /// </summary>
        private readonly string _hour = "Hour";

        /// <summary>
        /// Day.
        /// </summary>
        private readonly string _day = "Day";

        /// <summary>
        /// Month.
        /// </summary>
        private readonly string _month = "Month";

        /// <summary>
        /// Year.
        /// </summary>
        private readonly string _year = "Year";

        /// <summary>
        /// Time4.
        /// </summary>
        private readonly string _time4 = "Time4";

        /// <summary>
        /// Time6.
        /// </summary>
        private readonly string _time6 = "Time6";

        /// <summary>
        /// Date4.
        /// </summary>
        private readonly string _date4 = "Date4";

        /// <summary>
        /// Date6.
        /// </summary>
        private readonly string _date6 = "Date6";

        /// <summary>
        /// TimeSpan.
        /// </summary>
        private readonly string _timeSpan = "TimeSpan";

        /// <summary>
        /// T0.
        /// </summary>
        private readonly string _t0 = "T0";

        /// <summary>
        /// Initializes a new instance of the XC4UserParamHandler class.
        /// </summary>
        /// <param name="dFields">Number of display fields.</param>
        /// <param name="eFields">Number of event fields.</param>
        /// <param name="s0Channels">Number of S0 channels.</param>
        /// <param name="calcArithmeticModules">Number of arithmetic modules.</param>
        /// <param name="calcFixModules">Number of fixed value modules.</param>
        public XC4UserParamHandler(int dFields, int eFields, int s0Channels, int calcArithmeticModules, int calcFixModules) : base(DELIMITER)
        {
            // Check number of D, E and S0 fields.
            if (dFields > MAX_D_FIELDS)
            {
                // Throw an exception.
                throw (new ArgumentOutOfRangeException("dFields"));
            }

            // Only upper bounds are checked. A negative count passes, and the loops below then
            // create no entries for that group, so every indexed lookup for it misses.
            if (eFields > MAX_E_FIELDS)
            {
                // Throw an exception.
                throw (new ArgumentOutOfRangeException("eFields"));
            }

            // The S0 channel count is capped at 2, which matches the two channel events
            // EVENT_S0_CHANNEL_0 and EVENT_S0_CHANNEL_1.
            if (s0Channels > MAX_S0_CHANNELS)
            {
                // Throw an exception.
                throw (new ArgumentOutOfRangeException("s0Channels"));
            }

            // The limit is 3 arithmetic modules.
            if (calcArithmeticModules > MAX_CALC_ARITHMETIC_MODULES)
            {
                // Throw an exception.
                throw (new ArgumentOutOfRangeException("calcArithmeticModules"));
            }

            // The limit is 2 fixed value modules. No check can fail once all five counts are
            // within range, so the object is never left half built by these checks.
            if (calcFixModules > MAX_CALC_FIX_MODULES)
            {
                // Throw an exception.
                throw (new ArgumentOutOfRangeException("calcFixModules"));
            }

            // Assigning to property.
            this.DFields = dFields;

            // Assigning to property.
            this.EFields = eFields;

            // Assigning to property.
            this.S0Channels = s0Channels;
            // These counts bound the init loops below and the digits that the Get methods can find
            // later.
            this.CalcArithmeticModules = calcArithmeticModules;
            this.CalcFixModules = calcFixModules;

            // Initializing.
            this._headerOutField = this.ToNameSpace(new string[] { this._XC4, this._out, this._field });
            // The headers must be built in this order. _headerRdrSynt, _headerEvalField,
            // _headerS0, _headerCalc and _headerRtc all embed _headerRdr, and _headerEod embeds
            // _headerCalc. Moving a line above the one it reads would compose the key from a null
            // field.
            this._headerRdr = this.ToNameSpace(new string[] { this._XC4, this._reader });
            this._headerRdrSynt = this.ToNameSpace(new string[] { this._headerRdr, this._syntax });
            // Evaluation fields sit under the reader syntax header, not under the output field
            // header used for display fields.
            this._headerEvalField = this.ToNameSpace(new string[] { this._headerRdrSynt, this._field });
            this._headerS0 = this.ToNameSpace(new string[] { this._headerRdr, this._s0Interface });
            this._headerCalc = this.ToNameSpace(new string[] { this._headerRdr, this._calc });
            // The end-of-day header is nested one level deeper than the calculator header it
            // extends.
            this._headerEod = this.ToNameSpace(new string[] { this._headerCalc, this._eod });
            // Reflection is composed from the root parts directly, so it does not depend on any
            // other header.
            this._headerReflection = this.ToNameSpace(new string[] { this._XC4, this._out, this._reflection });
            this._headerRtc = this.ToNameSpace(new string[] { this._headerRdr, this._rtc });

            // Init naming.
            this._extScalingNaming = this.ExtScalingNaming();
            // The naming arrays must be filled before the init loops run, because
            // InitNumDisplayParams, InitEvaluationParams and InitS0ChParams read their lengths and
            // entries.
            this._stdScalingNaming = this.StdScalingNaming();
            // Conversion naming calls ExtScalingNaming again, so both arrays are built from the
            // same Scf parts.
            this._conversionNaming = this.ConversionNaming();
            this._s0ChannelNaming = this.S0ChannelNaming();

            // Init number display parameters for max fields.
            int iDigit;
            // One block of 19 display settings is created for each digit from 0 to DFields - 1.
            // With DFields = 10 that gives 190 entries.
            for (iDigit = 0; iDigit < this.DFields; iDigit++)
            {
                // Init.
                this.InitNumDisplayParams(iDigit);
            }

            // Init evaluation parameters for max fields.
            for (iDigit = 0; iDigit < this.EFields; iDigit++)
            {
                // Init.
                this.InitEvaluationParams(iDigit);
            }

            // Init S0 fields.
            this.InitS0Params();
            // The shared S0 settings are added once before this loop. Each channel then adds its
            // own 14 settings under the "C" index prefix.
            for (iDigit = 0; iDigit < this.S0Channels; iDigit++)
            {
                // Init.
                this.InitS0ChParams(iDigit);
            }

            // Init S0 params.
            this.InitReaderParams();

            // Init brightness params.
            this.InitBrightnessParams();

            // Init serial arithmetic parameters.
            for (iDigit = 0; iDigit < this.CalcArithmeticModules; iDigit++)
            {
                // Init.
                this.InitCalcArithmeticParams(iDigit);
            }

            // Init fixed value params.
            for (iDigit = 0; iDigit < this.CalcFixModules; iDigit++)
            {
                // Init.
                this.InitCalcFixParams(iDigit);
            }

            // Init EOD stuff.
            this.InitEodParams();

            // Init reflection.
            this.InitReflectionParams();

            // Init RTC.
            this.InitRtcParams();

            // Init RTC time span.
            this.InitRtcTimeSpanParams();

            // Trace if in debug.
            DictTrace(this._dictParams);
        }

        /// <summary>
        /// Possible BRIGHTNESS parameters.
        /// </summary>
        public enum BrightnessParams
        {
            /// <summary>
            /// Enable auto brightness.
            /// </summary>
            AutoMode,

            /// <summary>
            /// Auto lower threshold.
            /// </summary>
            LowerThr,

            /// <summary>
            /// Auto upper threshold.
            /// </summary>
            UpperThr,

            /// <summary>
            /// Maximum intensity.
            /// </summary>
            MaxIntensity,

            /// <summary>
            /// Minimum intensity.
            /// </summary>
            MinIntensity,

            /// <summary>
            /// Default intensity.
            /// </summary>
            DefIntensity
        }

        /// <summary>
        /// Possible CALC_ARITHMETIC parameters.
        /// </summary>
        public enum CalcArithmeticParams
        {
            /// <summary>
            /// Whether module is enabled.
            /// </summary>
            Enabled,

            /// <summary>
            /// Result channel.
            /// </summary>
            ChResult,

            /// <summary>
            /// Right channel.
            /// </summary>
            ChRight,

            /// <summary>
            /// Left channel.
            /// </summary>
            ChLeft,

            /// <summary>
            /// Operator.
            /// </summary>
            MathOp
        }

        /// <summary>
        /// Possible CALC_FIX parameters.
        /// </summary>
        public enum CalcFixParams
        {
            /// <summary>
            /// Result channel.
            /// </summary>
            ChResult,

            /// <summary>
            /// Fixed value.
            /// </summary>
            Value
        }

        /// <summary>
        /// Possible EOD parameters.
        /// </summary>
        public enum EodParams
        {
            /// <summary>
            /// Source of the counter.
            /// </summary>
            Source,

            /// <summary>
            /// Monitored channel.
            /// </summary>
            Channel,

            /// <summary>
            /// Enable parameter.
            /// </summary>
            Enable,

            /// <summary>
            /// Timeout.
            /// </summary>
            Timeout,

            /// <summary>
            /// Event.
            /// </summary>
            Event
        }

        /// <summary>
        /// Possible evaluation parameters.
        /// </summary>
        public enum EvaluationParams
        {
            /// <summary>
            /// Offset parameter.
            /// </summary>
            Offset,

            /// <summary>
            /// Shift number.
            /// </summary>
            ShiftNum,

            /// <summary>
            /// Scale factor.
            /// </summary>
            ScaleFactor,

            /// <summary>
            /// Value position.
            /// </summary>
            ValuePosition,

            /// <summary>
            /// Text width.
            /// </summary>
            TextWidth,

            /// <summary>
            /// Source channel.
            /// </summary>
            Channel,

            /// <summary>
            /// Decimal places.
            /// </summary>
            Fraction
        }

        /// <summary>
        /// Possible number display parameters.
        /// </summary>
        public enum NumDisplayParams
        {
            /// <summary>
            /// Offset parameter.
            /// </summary>
            Offset,

            /// <summary>
            /// Shift number.
            /// </summary>
            ShiftNum,

            /// <summary>
            /// Scale factor.
            /// </summary>
            ScaleFactor,

            /// <summary>
            /// Intensity mode.
            /// </summary>
            IntensityMode,

            /// <summary>
            /// Whether the output is left aligned.
            /// </summary>
            IsLeftAligned,

            /// <summary>
            /// Dot position.
            /// </summary>
            DotPosition,

            /// <summary>
            /// Dot mask.
            /// </summary>
            DotMask,

            /// <summary>
            /// Minimum length.
            /// </summary>
            MinLength,

            /// <summary>
            /// Minimum number of digits.
            /// </summary>
            MinNumOfDigits,

            /// <summary>
            /// Source channel.
            /// </summary>
            InputChannel,

            /// <summary>
            /// Prolog.
            /// </summary>
            Prolog,

            /// <summary>
            /// Epilog.
            /// </summary>
            Epilog,

            /// <summary>
            /// Text attributes.
            /// </summary>
            TxtAttrib,

            /// <summary>
            /// Comment.
            /// </summary>
            Comment,

            /// <summary>
            /// Timeout.
            /// </summary>
            Timeout,

            /// <summary>
            /// No data display.
            /// </summary>
            NoDataTxt,

            /// <summary>
            /// No data character.
            /// </summary>
            NoDataChar,

            /// <summary>
            /// Invalid value.
            /// </summary>
            InvalidVal,

            /// <summary>
            /// Default value.
            /// </summary>
            DefaultVal
        }

        /// <summary>
        /// Possible READER params.
        /// </summary>
        public enum ReaderParams
        {
            /// <summary>
            /// Type S0 or fixed value.
            /// </summary>
            Type,

            /// <summary>
            /// RS-xxx port number.
            /// </summary>
            PortNum,

            /// <summary>
            /// With checking of input string.
            /// </summary>
            CheckStart,

            /// <summary>
            /// End of input.
            /// </summary>
            EndOfInput,

            /// <summary>
            /// Start of input.
            /// </summary>
            StartOfInput,

            /// <summary>
            /// Comma character for ignoring.
            /// </summary>
            Comma,

            /// <summary>
            /// Decimal point for ignoring.
            /// </summary>
            DecimalPoint,

            /// <summary>
            /// Ignore character for ignoring.
            /// </summary>
            Ignore,

            /// <summary>
            /// COMA baudrate.
            /// </summary>
            BaudRateComA,

            /// <summary>
            /// COMB baudrate.
            /// </summary>
            BaudRateComB,

            /// <summary>
            /// COMC baudrate.
            /// </summary>
            BaudRateComC,

            /// <summary>
            /// COMA CTS line.
            /// </summary>
            EnaComACts,

            /// <summary>
            /// COMA RTS line.
            /// </summary>
            EnaComARts,

            /// <summary>
            /// Serial reader timeout.
            /// </summary>
            Timeout
        }

        /// <summary>
        /// Possible reflection parameters.
        /// </summary>
        public enum ReflectionParams
        {
            /// <summary>
            /// Whether reflection output is enabled.
            /// </summary>
            Enable,

            /// <summary>
            /// Output port number.
            /// </summary>
            Port,

            /// <summary>
            /// Output string format.
            /// </summary>
            Format,

            /// <summary>
            /// Cycle for sending the string.
            /// </summary>
            SendCycle
        }

        /// <summary>
        /// Possible RTC parameters.
        /// </summary>
        public enum RtcParams
        {
            /// <summary>
            /// Enable showing RTC.
            /// </summary>
            Enable,

            /// <summary>
            /// Time zone offset.
            /// </summary>
            TZOffset,

            /// <summary>
            /// Daylight saving time offset.
            /// </summary>
            DSTOffset,

            /// <summary>
            /// Second channel.
            /// </summary>
            ChSec,

            /// <summary>
            /// Minute channel.
            /// </summary>
            ChMin,

            /// <summary>
            /// Hour channel.
            /// </summary>
            ChHour,

            /// <summary>
            /// Day channel.
            /// </summary>
            ChDay,

            /// <summary>
            /// Month channel.
            /// </summary>
            ChMonth,

            /// <summary>
            /// Year channel.
            /// </summary>
            ChYear,

            /// <summary>
            /// Time containing second, minute and hour channels.
            /// </summary>
            ChTime4,

            /// <summary>
            /// Time containing second, minute, hour and day-of-month channels.
            /// </summary>
            ChTime6,

            /// <summary>
            /// Date containing year, month, and day channels.
            /// </summary>
            ChDate4,

            /// <summary>
            /// Date containing year, month, day, hour, and minute channels.
            /// </summary>
            ChDate6
        }

        /// <summary>
        /// Possible RTC time span parameters.
        /// </summary>
        public enum RtcTimeSpanParams
        {
            /// <summary>
            /// Second channel.
            /// </summary>
            ChSec,

            /// <summary>
            /// Minute channel.
            /// </summary>
            ChMin,

            /// <summary>
            /// Hour channel.
            /// </summary>
            ChHour,

            /// <summary>
            /// Day channel.
            /// </summary>
            ChDay,

            /// <summary>
            /// Month channel.
            /// </summary>
            ChMonth,

            /// <summary>
            /// Year channel.
            /// </summary>
            ChYear,

            /// <summary>
            /// Time containing second, minute and hour channels.
            /// </summary>
            ChTime4,

            /// <summary>
            /// Time containing second, minute, hour and day-of-month channels.
            /// </summary>
            ChTime6,

            /// <summary>
            /// Date containing year, month, and day channels.
            /// </summary>
            ChDate4,

            /// <summary>
            /// Date containing year, month, day, hour, and minute channels.
            /// </summary>
            ChDate6,

            /// <summary>
            /// Countdown to 0, countdown from 0, or none function.
            /// </summary>
            Mode,

            /// <summary>
            /// Staring time selection.
            /// </summary>
            T0
        }

        /// <summary>
        /// Possible S0 field parameters.
        /// </summary>
        public enum S0ChParams
        {
            /// <summary>
            /// Energy channel.
            /// </summary>
            ChEnergy,

            /// <summary>
            /// Power channel.
            /// </summary>
            ChPower,

            /// <summary>
            /// Left shift number.
            /// </summary>
            ShiftNum,

            /// <summary>
            /// Scale factor.
            /// </summary>
            ScaleFactor,

            /// <summary>
            /// Multiplier for calculating in 0.1Wh units.
            /// </summary>
            EnergyMult,

            /// <summary>
            /// Read cycle in ms.
            /// </summary>
            Latency,

            /// <summary>
            /// Low threshold.
            /// </summary>
            Low,

            /// <summary>
            /// High threshold.
            /// </summary>
            High,

            /// <summary>
            /// Invert polarity.
            /// </summary>
            Inverted,

            /// <summary>
            /// Enable/disable channel.
            /// </summary>
            Enable,

            /// <summary>
            /// Counter event.
            /// </summary>
            CountEvent,

            /// <summary>
            /// Reset event.
            /// </summary>
            ResetEvent,

            /// <summary>
            /// Whether the counter is a combination of power value and energy bias or simple energy value.
            /// 0 for combination.
            /// 1 for energy bias.
            /// 2 for power.
            /// 3 for energy.
            /// </summary>
            Mode,

            /// <summary>
            /// Enable S0 simulation.
            /// </summary>
            SimEnable
        }

        /// <summary>
        /// Possible S0 params.
        /// </summary>
        public enum S0Params
        {
            /// <summary>
            /// Power Timeout.
            /// </summary>
            PowerTimeout,

            /// <summary>
            /// Update cycle.
            /// </summary>
            UpdateCycle,

            /// <summary>
            /// Whether to Invalidate.
            /// </summary>
            Invalidate,

            /// <summary>
            /// Simulation enable.
            /// </summary>
            SimEnable,

            /// <summary>
            /// Simulation delay.
            /// </summary>
            SimDelay,

            /// <summary>
            /// Simulation low.
            /// </summary>
            SimLow,

            /// <summary>
            /// Simulation high.
            /// </summary>
            SimHigh
        }

        /// <summary>
        /// Gets the number of display fields supported.
        /// </summary>
        public int DFields { get; private set; }

        /// <summary>
        /// Gets the number of event fields supported.
        /// </summary>
        public int EFields { get; private set; }

        /// <summary>
        /// Gets the number of S0 channels.
        /// </summary>
        public int S0Channels { get; private set; }

        /// <summary>
        /// Gets the number of arithmetic modules.
        /// </summary>
        public int CalcArithmeticModules { get; private set; }

        /// <summary>
        /// Gets the number of fixed value modules.
        /// </summary>
        public int CalcFixModules { get; private set; }

        /// <summary>
        /// Gets a number display parameter.
        /// </summary>
        /// <param name="param">Decides what parameter to get.</param>
        /// <param name="digit">The digit being handled.</param>
        /// <returns>Number display parameter.</returns>
        public XC4Parameter GetNumDisplayParam(NumDisplayParams param, int digit)
        {
            // The key is rebuilt from the enum member's name, its enum type, the "D" index prefix
            // and the digit, so it only finds an entry created by InitNumDisplayParams for the
            // same name and digit. A digit at or above DFields, or a negative one, has no entry,
            // because the constructor creates only digits 0 to DFields - 1.
            return this._dictParams[this.GetIndexParamKey(param.ToString(), typeof(NumDisplayParams), this._display, digit)];
        }

        /// <summary>
        /// Tells what eavluation parameter is beeing handled.
        /// </summary>
        /// <param name="param">Decides what parameter to get.</param>
        /// <param name="digit">The digit being handled.</param>
        /// <returns>Evaluation parameter.</returns>
        public XC4Parameter GetEvaluationParam(EvaluationParams param, int digit)
        {
            // The prefix here is "E", and valid digits run from 0 to EFields - 1. The enum
            // member's name must be the same string InitEvaluationParams passed for that slot, or
            // the lookup misses.
            return this._dictParams[this.GetIndexParamKey(param.ToString(), typeof(EvaluationParams), this._evaluation, digit)];
        }

        /// <summary>
        /// Tells what reader parameter is beeing handled.
        /// </summary>
        /// <param name="param">Decides what parameter to get.</param>
        /// <returns>Reader parameter.</returns>
        public XC4Parameter GetReaderParam(ReaderParams param)
        {
            // Reader settings are created once and have no index, so no digit is needed. The same
            // pairing of enum name and enum type used in InitReaderParams has to rebuild the key.
            return this._dictParams[this.GetParamKey(param.ToString(), typeof(ReaderParams))];
        }

        /// <summary>
        /// Gets the brightness parameter beeing handled.
        /// </summary>
        /// <param name="param">Decides what parameter to get.</param>
        /// <returns>Brightness parameter.</returns>
        public XC4Parameter GetBrightnessParam(BrightnessParams param)
        {
            // Brightness settings are created once and have no index. The key depends on the
            // member name lining up with the order used in InitBrightnessParams.
            return this._dictParams[this.GetParamKey(param.ToString(), typeof(BrightnessParams))];
        }

        /// <summary>
        /// Gets the S0 parameter beeing handled.
        /// </summary>
        /// <param name="param">Decides what parameter to get.</param>
        /// <param name="digit">The digit beeing handled.</param>
        /// <returns>S0 parameter.</returns>
        public XC4Parameter GetS0Param(S0ChParams param, int digit)
        {
            // This overload takes an index and uses the "C" prefix, one set per S0 channel. Valid
            // digits run from 0 to S0Channels - 1. The other overload reads the shared S0
            // settings, which have no index.
            return this._dictParams[this.GetIndexParamKey(param.ToString(), typeof(S0ChParams), this._s0Channel, digit)];
        }

        /// <summary>
        /// Gets the S0 parameter beeing handled.
        /// </summary>
        /// <param name="param">Decides what parameter to get.</param>
        /// <returns>S0 parameter.</returns>
        public XC4Parameter GetS0Param(S0Params param)
        {
            // The shared S0 settings are added in InitS0Params with explicit enum names rather
            // than a running index. Their key is therefore fixed by name, whatever the call order
            // there.
            return this._dictParams[this.GetParamKey(param.ToString(), typeof(S0Params))];
        }

        /// <summary>
        /// Gets the calc arithmetic parameter beeing handled.
        /// </summary>
        /// <param name="param">Decides what parameter to get.</param>
        /// <param name="digit">The digit beeing handled.</param>
        /// <returns>Calc arithmetic parameter.</returns>
        public XC4Parameter GetCalcArithmeticParam(CalcArithmeticParams param, int digit)
        {
            // Arithmetic modules use the "A" prefix held in _add. Valid digits run from 0 to
            // CalcArithmeticModules - 1, which is at most 3.
            return this._dictParams[this.GetIndexParamKey(param.ToString(), typeof(CalcArithmeticParams), this._add, digit)];
        }

        /// <summary>
        /// Gets the calc fixed value parameter beeing handled.
        /// </summary>
        /// <param name="param">Decides what parameter to get.</param>
        /// <param name="digit">The digit beeing handled.</param>
        /// <returns>Calc fix parameter.</returns>
        public XC4Parameter GetCalcFixParam(CalcFixParams param, int digit)
        {
            // Fixed value modules use the "F" prefix. Valid digits run from 0 to CalcFixModules -
            // 1, which is at most 2.
            return this._dictParams[this.GetIndexParamKey(param.ToString(), typeof(CalcFixParams), this._fix, digit)];
        }

        /// <summary>
        /// Gets the EOD parameter being handled.
        /// </summary>
        /// <param name="param">Decides what parameter to get.</param>
        /// <returns>EOD parameter.</returns>
        public XC4Parameter GetEodParam(EodParams param)
        {
            // End-of-day settings exist once and live under the calculator header.
            return this._dictParams[this.GetParamKey(param.ToString(), typeof(EodParams))];
        }

        /// <summary>
        /// Gets the reflection parameter beeing handled.
        /// </summary>
        /// <param name="param">Decides what parameter to get.</param>
        /// <returns>Reflection parameter.</returns>
        public XC4Parameter GetReflectionParam(ReflectionParams param)
        {
            // Reflection settings exist once and live under the output header, not the reader
            // header.
            return this._dictParams[this.GetParamKey(param.ToString(), typeof(ReflectionParams))];
        }

        /// <summary>
        /// Gets the RTC parameter beeing handled.
        /// </summary>
        /// <param name="param">Decides what parameter to get.</param>
        /// <returns>RTC parameter.</returns>
        public XC4Parameter GetRtcParam(RtcParams param)
        {
            // The RTC settings and the time span settings are separate enum types. A member name
            // shared by both, such as ChSec, still gives two distinct keys because the enum type
            // is part of the key.
            return this._dictParams[this.GetParamKey(param.ToString(), typeof(RtcParams))];
        }

        /// <summary>
        /// Gets the RTC time span parameter beeing handled.
        /// </summary>
        /// <param name="param">Decides what parameter to get.</param>
        /// <returns>RTC time span parameter.</returns>
        public XC4Parameter GetRtcTimeSpanParam(RtcTimeSpanParams param)
        {
            // Only members registered in InitRtcTimeSpanParams exist, which covers all twelve
            // members of RtcTimeSpanParams.
            return this._dictParams[this.GetParamKey(param.ToString(), typeof(RtcTimeSpanParams))];
        }

        /// <summary>
        /// Added to handle the number display parameters for the users.
        /// </summary>
        /// <param name="digit">Index of the user.</param>
        private void InitNumDisplayParams(int digit)
        {
            // Get param names.
            string[] paramNames = Enum.GetNames(typeof(NumDisplayParams));
            // idf walks Enum.GetNames(NumDisplayParams) in declaration order, so the calls below
            // must stay in the same order as the enum members. Reordering either side binds a
            // setting key to the wrong enum name. Adding a call without an enum member runs past
            // the array and throws IndexOutOfRangeException.
            int idf = 0;

            // Conversion.
            int iNaming = 0;

            // The 9 conversion names consume the first 9 enum members, Offset through
            // MinNumOfDigits. This only lines up because ConversionNaming lists Offset, ShiftNum,
            // ScaleFactor and then the six display entries in the same order as the enum.
            for (iNaming = 0; iNaming < this._conversionNaming.Length; iNaming++)
            {
                // Add to list.
                this.AddDecIndexParam(this._headerOutField, this._conversionNaming[iNaming], this._display, digit, 1, paramNames[idf++], typeof(NumDisplayParams));
            }

            // Input channel.
            this.AddDecIndexParam(this._headerOutField, this._inputChannel, this._display, digit, 1, paramNames[idf++], typeof(NumDisplayParams));

            // Prolog.
            this.AddDecIndexParam(this._headerOutField, this._prolog, this._display, digit, 1, paramNames[idf++], typeof(NumDisplayParams));

            // Epilog.
            this.AddDecIndexParam(this._headerOutField, this._epilog, this._display, digit, 1, paramNames[idf++], typeof(NumDisplayParams));

            // Txt attribute.
            this.AddDecIndexParam(this._headerOutField, this._txtAttribute, this._display, digit, 1, paramNames[idf++], typeof(NumDisplayParams));

            // Comment.
            this.AddDecIndexParam(this._headerOutField, this._comment, this._display, digit, 1, paramNames[idf++], typeof(NumDisplayParams));

            // Timeout.
            this.AddDecIndexParam(this._headerOutField, this._timeout, this._display, digit, 1, paramNames[idf++], typeof(NumDisplayParams));

            // No data text.
            this.AddDecIndexParam(this._headerOutField, this._noDataTxt, this._display, digit, 1, paramNames[idf++], typeof(NumDisplayParams));

            // No data char.
            this.AddDecIndexParam(this._headerOutField, this._noDataChar, this._display, digit, 1, paramNames[idf++], typeof(NumDisplayParams));

            // Invalid val.
            this.AddDecIndexParam(this._headerOutField, this._invalidVal, this._display, digit, 1, paramNames[idf++], typeof(NumDisplayParams));

            // Default val.
            this.AddDecIndexParam(this._headerOutField, this._defaultVal, this._display, digit, 1, paramNames[idf++], typeof(NumDisplayParams));
        }

        /// <summary>
        /// Added to handle the evaluation parameters for the users.
        /// </summary>
        /// <param name="digit">Index of the user.</param>
        private void InitEvaluationParams(int digit)
        {
            // Get param names.
            string[] paramNames = Enum.GetNames(typeof(EvaluationParams));
            // This works the same way as the display block. Ext scaling yields Offset, ShiftNum
            // and ScaleFactor, which cover the first 3 members. The four calls after it take
            // ValuePosition, TextWidth, Channel and Fraction, for 7 in total. These entries are
            // added through the hex variant, while display entries use the decimal one.
            int idf = 0;

            // ExtScaling.
            int iNaming = 0;

            // Der key wird aus diesen wörtern zusammengesetzt!
            for (iNaming = 0; iNaming < this._extScalingNaming.Length; iNaming++)
            {
                // Add to list.
                this.AddHexIndexParam(this._headerEvalField, this._extScalingNaming[iNaming], this._evaluation, digit, 1, paramNames[idf++], typeof(EvaluationParams));
            }

            // Value position.
            this.AddHexIndexParam(this._headerEvalField, this._valuePosition, this._evaluation, digit, 1, paramNames[idf++], typeof(EvaluationParams));

            // Text width.
            this.AddHexIndexParam(this._headerEvalField, this._textWidth, this._evaluation, digit, 1, paramNames[idf++], typeof(EvaluationParams));

            // Input Channel.
            this.AddHexIndexParam(this._headerEvalField, this._channel, this._evaluation, digit, 1, paramNames[idf++], typeof(EvaluationParams));

            // Fraction.
            this.AddHexIndexParam(this._headerEvalField, this._fraction, this._evaluation, digit, 1, paramNames[idf++], typeof(EvaluationParams));
        }

        /// <summary>
        /// Added to handle the S0 reader data stuff for the users.
        /// </summary>
        private void InitReaderParams()
        {
            // Get param names.
            string[] paramNames = Enum.GetNames(typeof(ReaderParams));
            // There are 14 calls for the 14 ReaderParams members, in declaration order. Only the
            // part names decide which header a setting lives under. Type and PortNum sit under the
            // reader header, and the syntax related ones sit under the syntax header.
            int idf = 0;

            // Reader type.
            this.AddParam(this._headerRdr, this._type, paramNames[idf++], typeof(ReaderParams));

            // Reader port.
            this.AddParam(this._headerRdr, this._portNum, paramNames[idf++], typeof(ReaderParams));

            // Syntax check.
            this.AddParam(this._headerRdrSynt, this._checkStart, paramNames[idf++], typeof(ReaderParams));

            // End of input.
            this.AddParam(this._headerRdrSynt, this._endOfInput, paramNames[idf++], typeof(ReaderParams));

            // Start of input.
            this.AddParam(this._headerRdrSynt, this._startOfInput, paramNames[idf++], typeof(ReaderParams));

            // Comma.
            this.AddParam(this._headerRdrSynt, this._comma, paramNames[idf++], typeof(ReaderParams));

            // Decimal point.
            this.AddParam(this._headerRdrSynt, this._decimalPoint, paramNames[idf++], typeof(ReaderParams));

            // Ignore char.
            this.AddParam(this._headerRdrSynt, this._ignore, paramNames[idf++], typeof(ReaderParams));

            // Baud rates.
            string key = this.ToNameSpace(new string[] { this._headerRdr, this._baudRate });
            // The three COM baud rates share one "BaudRates" parent and map in order to
            // BaudRateComA, BaudRateComB and BaudRateComC.
            this.AddParam(key, this._comA, paramNames[idf++], typeof(ReaderParams));
            // This must stay between COMA and COMC to keep idf matched to BaudRateComB.
            this.AddParam(key, this._comB, paramNames[idf++], typeof(ReaderParams));
            // After this call idf is 11, which points at EnaComACts.
            this.AddParam(key, this._comC, paramNames[idf++], typeof(ReaderParams));

            // EnaCOMACTS.
            this.AddParam(this._headerRdr, this._enaComACts, paramNames[idf++], typeof(ReaderParams));

            // EnaCOMARTS.
            this.AddParam(this._headerRdr, this._enaComARts, paramNames[idf++], typeof(ReaderParams));

            // Timeout.
            this.AddParam(this._headerRdrSynt, this._timeout, paramNames[idf++], typeof(ReaderParams));
        }

        /// <summary>
        /// Added to handle the brightness parameters for the users.
        /// </summary>
        private void InitBrightnessParams()
        {
            // Get param names.
            string[] paramNames = Enum.GetNames(typeof(BrightnessParams));

            // Header.
            string header = this.ToNameSpace(new string[] { this._XC4, this._out, this._brightness });
            // There are six calls for six BrightnessParams members, and the order must follow the
            // enum from AutoMode to DefIntensity.
            int idf = 0;

            // Auto mode.
            this.AddParam(header, this._autoMode, paramNames[idf++], typeof(BrightnessParams));

            // Lower threshold.
            this.AddParam(header, this._lowerThr, paramNames[idf++], typeof(BrightnessParams));

            // Upper threshold.
            this.AddParam(header, this._upperThr, paramNames[idf++], typeof(BrightnessParams));

            // Maxium inten.
            this.AddParam(header, this._maxIntens, paramNames[idf++], typeof(BrightnessParams));

            // Minimal inten.
            this.AddParam(header, this._minIntens, paramNames[idf++], typeof(BrightnessParams));

            // Default inten.
            this.AddParam(header, this._defIntens, paramNames[idf++], typeof(BrightnessParams));
        }

        /// <summary>
        /// Added to handle the S0 channel params for the users.
        /// </summary>
        /// <param name="digit">Index of the user.</param>
        private void InitS0ChParams(int digit)
        {
            // Get param names.
            string[] paramNames = Enum.GetNames(typeof(S0ChParams));
            // Per channel this consumes all 14 S0ChParams names. Energy and Power take 2, the
            // standard scaling takes ShiftNum and ScaleFactor for 2 more, and 10 single calls
            // follow.
            int idf = 0;

            // Naming.
            int iNaming;

            // Energy and power.
            for (iNaming = 0; iNaming < this._s0ChannelNaming.Length; iNaming++)
            {
                // Add to list.
                this.AddDecIndexParam(this._headerS0, this._s0ChannelNaming[iNaming], this._s0Channel, digit, 1, paramNames[idf++], typeof(S0ChParams));
            }

            // Scaling.
            for (iNaming = 0; iNaming < this._stdScalingNaming.Length; iNaming++)
            {
                // Add to list.
                this.AddDecIndexParam(this._headerS0, this._stdScalingNaming[iNaming], this._s0Channel, digit, 1, paramNames[idf++], typeof(S0ChParams));
            }

            // Multiplier.
            this.AddDecIndexParam(this._headerS0, this._energyMult, this._s0Channel, digit, 1, paramNames[idf++], typeof(S0ChParams));

            // Latency.
            this.AddDecIndexParam(this._headerS0, this._latency, this._s0Channel, digit, 1, paramNames[idf++], typeof(S0ChParams));

            // Lo.
            this.AddDecIndexParam(this._headerS0, this._lo, this._s0Channel, digit, 1, paramNames[idf++], typeof(S0ChParams));

            // Hi.
            this.AddDecIndexParam(this._headerS0, this._hi, this._s0Channel, digit, 1, paramNames[idf++], typeof(S0ChParams));

            // What polarity?
            this.AddDecIndexParam(this._headerS0, this._inverted, this._s0Channel, digit, 1, paramNames[idf++], typeof(S0ChParams));

            // Enable/disable channel.
            this.AddDecIndexParam(this._headerS0, this._enable, this._s0Channel, digit, 1, paramNames[idf++], typeof(S0ChParams));

            // Count event.
            string key = this.ToNameSpace(new string[] { this._events, this._count });
            // The part name here is composed from two segments, Events and Count, so the key has
            // one more level than the other channel settings. It maps to CountEvent.
            this.AddDecIndexParam(this._headerS0, key, this._s0Channel, digit, 1, paramNames[idf++], typeof(S0ChParams));

            // Reset event.
            key = this.ToNameSpace(new string[] { this._events, this._reset });
            // This maps to ResetEvent and must directly follow the count event to stay aligned.
            this.AddDecIndexParam(this._headerS0, key, this._s0Channel, digit, 1, paramNames[idf++], typeof(S0ChParams));

            // Mode.
            this.AddDecIndexParam(this._headerS0, this._mode, this._s0Channel, digit, 1, paramNames[idf++], typeof(S0ChParams));

            // Simulation.
            this.AddDecIndexParam(this._headerS0, this._simulation, this._s0Channel, digit, 1, paramNames[idf++], typeof(S0ChParams));
        }

        /// <summary>
        /// Added to handle the S0 params for the users.
        /// </summary>
        private void InitS0Params()
        {
            // Add all params to name space document.
            this.AddParam(this._headerS0, this._powerTimeout, XC4UserParamHandler.S0Params.PowerTimeout.ToString(), typeof(S0Params));
            // These calls pass explicit enum names, so their order does not have to match
            // S0Params.
            this.AddParam(this._headerS0, this._updateCycle, XC4UserParamHandler.S0Params.UpdateCycle.ToString(), typeof(S0Params));
            // Invalidate belongs directly under the S0 header, not under the simulation sub-key.
            this.AddParam(this._headerS0, this._invalidate, XC4UserParamHandler.S0Params.Invalidate.ToString(), typeof(S0Params));

            // The four simulation settings share a Simulation sub-key under the S0 header. The
            // per-channel SimEnable uses the same word as a leaf instead.
            string key = this.ToNameSpace(new string[] { this._headerS0, this._simulation });
            // The part name "Enable" repeats under many headers. Only the parent key keeps these
            // settings apart.
            this.AddParam(key, this._enable, XC4UserParamHandler.S0Params.SimEnable.ToString(), typeof(S0Params));
            // The delay for simulation lives under the simulation sub-key.
            this.AddParam(key, this._delay, XC4UserParamHandler.S0Params.SimDelay.ToString(), typeof(S0Params));
            // This maps to SimLow.
            this.AddParam(key, this._low, XC4UserParamHandler.S0Params.SimLow.ToString(), typeof(S0Params));
            // This maps to SimHigh, which is the last of the seven S0Params members.
            this.AddParam(key, this._high, XC4UserParamHandler.S0Params.SimHigh.ToString(), typeof(S0Params));
        }

        /// <summary>
        /// Added to handle the calculator for the users.
        /// </summary>
        /// <param name="digit">Index of the user.</param>
        private void InitCalcArithmeticParams(int digit)
        {
            // Get param names.
            string[] paramNames = Enum.GetNames(typeof(CalcArithmeticParams));
            // There are five calls, and they follow CalcArithmeticParams in order: Enabled,
            // ChResult, ChRight, ChLeft, MathOp. The declaration lists Right before Left, so the
            // channel calls must keep that order too.
            int idf = 0;

            // Enable.
            this.AddDecIndexParam(this._headerCalc, this._enabled, this._add, digit, 1, paramNames[idf++], typeof(CalcArithmeticParams));

            // Result Channel.
            string key = this.ToNameSpace(new string[] { this._channels, this._resultChan });
            // The channel keys are two-part names under a Channels segment, while Enable and
            // MathOp are single part names.
            this.AddDecIndexParam(this._headerCalc, key, this._add, digit, 1, paramNames[idf++], typeof(CalcArithmeticParams));

            // Right Channel.
            key = this.ToNameSpace(new string[] { this._channels, this._rightChan });
            // This maps to ChRight and must come before ChLeft.
            this.AddDecIndexParam(this._headerCalc, key, this._add, digit, 1, paramNames[idf++], typeof(CalcArithmeticParams));

            // Left Channel.
            key = this.ToNameSpace(new string[] { this._channels, this._leftChan });
            // This maps to ChLeft.
            this.AddDecIndexParam(this._headerCalc, key, this._add, digit, 1, paramNames[idf++], typeof(CalcArithmeticParams));

            // Math operation.
            this.AddDecIndexParam(this._headerCalc, this._mathOp, this._add, digit, 1, paramNames[idf++], typeof(CalcArithmeticParams));
        }

        /// <summary>
        /// Added to handle the calculator for the users.
        /// </summary>
        /// <param name="digit">Index of the user.</param>
        private void InitCalcFixParams(int digit)
        {
            // Get param names.
            string[] paramNames = Enum.GetNames(typeof(CalcFixParams));
            // There are two calls, ChResult then Value. The result key here is a single part name,
            // unlike the Channels.Result key of the arithmetic modules.
            int idf = 0;

            // Result channel.
            this.AddDecIndexParam(this._headerCalc, this._resultChan, this._fix, digit, 1, paramNames[idf++], typeof(CalcFixParams));

            // Fixed value.
            this.AddDecIndexParam(this._headerCalc, this._value, this._fix, digit, 1, paramNames[idf++], typeof(CalcFixParams));
        }

        /// <summary>
        /// Added to handle the EOD params for the users.
        /// </summary>
        private void InitEodParams()
        {
            // Get param names.
            string[] paramNames = Enum.GetNames(typeof(EodParams));
            // There are five calls matching EodParams from Source to Event in order.
            int idf = 0;

            // Source of the counter.
            this.AddParam(this._headerEod, this._source, paramNames[idf++], typeof(EodParams));

            // Channel to be monitored.
            this.AddParam(this._headerEod, this._channel, paramNames[idf++], typeof(EodParams));

            // Boolean parameter.
            this.AddParam(this._headerEod, this._enable, paramNames[idf++], typeof(EodParams));

            // Timeout.
            this.AddParam(this._headerEod, this._timeout, paramNames[idf++], typeof(EodParams));

            // Event.
            this.AddParam(this._headerEod, this._event, paramNames[idf++], typeof(EodParams));
        }

        /// <summary>
        /// Added to handle the reflection parameters for the users.
        /// </summary>
        private void InitReflectionParams()
        {
            // Get param names.
            string[] paramNames = Enum.GetNames(typeof(ReflectionParams));
            // There are four calls matching ReflectionParams. The Port member is registered with
            // the "PortNum" part name, so the enum name and the key word differ on purpose.
            int idf = 0;

            // Enable.
            this.AddParam(this._headerReflection, this._enable, paramNames[idf++], typeof(ReflectionParams));

            // Port.
            this.AddParam(this._headerReflection, this._portNum, paramNames[idf++], typeof(ReflectionParams));

            // Format.
            this.AddParam(this._headerReflection, this._format, paramNames[idf++], typeof(ReflectionParams));

            // Send cycle.
            this.AddParam(this._headerReflection, this._sendCycle, paramNames[idf++], typeof(ReflectionParams));
        }

        /// <summary>
        /// Addeds to handle the RTC parameters.
        /// </summary>
        private void InitRtcParams()
        {
            // Get param names.
            string[] paramNames = Enum.GetNames(typeof(RtcParams));
            // There are 13 calls for 13 RtcParams members. Enable, TZ and DST come first, then ten
            // Channels.* entries that must follow the order Sec, Min, Hour, Day, Month, Year,
            // Time4, Time6, Date4, Date6.
            int idf = 0;

            // Enable.
            this.AddParam(this._headerRtc, this._enable, paramNames[idf++], typeof(RtcParams));

            // TZ.
            this.AddParam(this._headerRtc, this._tzOffset, paramNames[idf++], typeof(RtcParams));

            // DST.
            this.AddParam(this._headerRtc, this._dstOffset, paramNames[idf++], typeof(RtcParams));

            // Channels.
            string key = this.ToNameSpace(new string[] { this._channels, this._sec });
            // Each channel key is rebuilt as Channels plus the unit and reuses the local key
            // variable. Dropping one reassignment would register two members under the same part
            // name.
            this.AddParam(this._headerRtc, key, paramNames[idf++], typeof(RtcParams));

            // This maps to ChMin.
            key = this.ToNameSpace(new string[] { this._channels, this._min });
            this.AddParam(this._headerRtc, key, paramNames[idf++], typeof(RtcParams));

            // This maps to ChHour.
            key = this.ToNameSpace(new string[] { this._channels, this._hour });
            this.AddParam(this._headerRtc, key, paramNames[idf++], typeof(RtcParams));

            // This maps to ChDay.
            key = this.ToNameSpace(new string[] { this._channels, this._day });
            this.AddParam(this._headerRtc, key, paramNames[idf++], typeof(RtcParams));

            // This maps to ChMonth.
            key = this.ToNameSpace(new string[] { this._channels, this._month });
            this.AddParam(this._headerRtc, key, paramNames[idf++], typeof(RtcParams));

            // This maps to ChYear.
            key = this.ToNameSpace(new string[] { this._channels, this._year });
            this.AddParam(this._headerRtc, key, paramNames[idf++], typeof(RtcParams));

            // This maps to ChTime4.
            key = this.ToNameSpace(new string[] { this._channels, this._time4 });
            this.AddParam(this._headerRtc, key, paramNames[idf++], typeof(RtcParams));

            // This maps to ChTime6.
            key = this.ToNameSpace(new string[] { this._channels, this._time6 });
            this.AddParam(this._headerRtc, key, paramNames[idf++], typeof(RtcParams));

            // This maps to ChDate4.
            key = this.ToNameSpace(new string[] { this._channels, this._date4 });
            this.AddParam(this._headerRtc, key, paramNames[idf++], typeof(RtcParams));

            // This maps to ChDate6, which is the last RtcParams member, so idf ends at 13.
            key = this.ToNameSpace(new string[] { this._channels, this._date6 });
            this.AddParam(this._headerRtc, key, paramNames[idf++], typeof(RtcParams));
        }

        /// <summary>
        /// Addeds to handle the RTC time span parameters.
        /// </summary>
        private void InitRtcTimeSpanParams()
        {
            // Get param names.
            string[] paramNames = Enum.GetNames(typeof(RtcTimeSpanParams));

            // Parent key.
            string pKey = this.ToNameSpace(new string[] { this._headerRtc, this._timeSpan });

            // Time span channels parent key.
            string tKey = this.ToNameSpace(new string[] { pKey, this._channels });

            // Index.
            int idf = 0;

            // Time span channels.
            this.AddParam(tKey, this._sec, paramNames[idf++], typeof(RtcTimeSpanParams));
            // These ten channel entries sit under the time span Channels key, and their order must
            // match the enum from ChSec to ChDate6.
            this.AddParam(tKey, this._min, paramNames[idf++], typeof(RtcTimeSpanParams));
            // This maps to ChHour.
            this.AddParam(tKey, this._hour, paramNames[idf++], typeof(RtcTimeSpanParams));
            // This maps to ChDay.
            this.AddParam(tKey, this._day, paramNames[idf++], typeof(RtcTimeSpanParams));
            // This maps to ChMonth.
            this.AddParam(tKey, this._month, paramNames[idf++], typeof(RtcTimeSpanParams));
            // This maps to ChYear.
            this.AddParam(tKey, this._year, paramNames[idf++], typeof(RtcTimeSpanParams));
            // This maps to ChTime4.
            this.AddParam(tKey, this._time4, paramNames[idf++], typeof(RtcTimeSpanParams));
            // This maps to ChTime6.
            this.AddParam(tKey, this._time6, paramNames[idf++], typeof(RtcTimeSpanParams));
            // This maps to ChDate4.
            this.AddParam(tKey, this._date4, paramNames[idf++], typeof(RtcTimeSpanParams));
            // This maps to ChDate6. After it idf is 10, which points at Mode.
            this.AddParam(tKey, this._date6, paramNames[idf++], typeof(RtcTimeSpanParams));

            // Parent key params.
            this.AddParam(pKey, this._mode, paramNames[idf++], typeof(RtcTimeSpanParams));
            // Mode and T0 are the last two enum members, and they sit directly under the time span
            // key, not under Channels.
            this.AddParam(pKey, this._t0, paramNames[idf++], typeof(RtcTimeSpanParams));
        }

        /// <summary>
        /// Gives back the naming of the standard scaling parameter.
        /// </summary>
        /// <returns>Standard Scaling parameter naming.</returns>
        private string[] StdScalingNaming()
        {
            // The order is ShiftNum then ScaleFactor. S0ChParams and, through ExtScalingNaming,
            // the evaluation and display enums depend on this order.
            int idx = 0;
            // The size is fixed at 2. Adding a name means growing this array and inserting an enum
            // member at the matching spot in every enum that consumes it.
            string[] retVal = new string[2];

            // This is the Scf ShiftNum part name.
            retVal[idx++] = this.ToNameSpace(new string[] { this._scf, this._shiftNum });
            // This is the Scf ScaleFactor part name.
            retVal[idx++] = this.ToNameSpace(new string[] { this._scf, this._scaleFactor });

            // A fresh array is returned on each call, so the cached fields do not share storage.
            return retVal;
        }

        /// <summary>
        /// Gives back the naming of the extended scaling parameter.
        /// </summary>
        /// <returns>Extended Scaling parameter naming.</returns>
        private string[] ExtScalingNaming()
        {
            // Offset goes first and the standard pair follows, giving Offset, ShiftNum,
            // ScaleFactor. This matches the first three members of EvaluationParams and
            // NumDisplayParams.
            int idx = 0;
            string[] stdScaling = this.StdScalingNaming();

            // New length +1 for the Offset parameter.
            string[] retVal = new string[stdScaling.Length + 1];

            // Also add Offset.
            retVal[idx++] = this.ToNameSpace(new string[] { this._scf, this._offset });

            // Add standard scaling.
            System.Array.Copy(stdScaling, 0, retVal, idx, stdScaling.Length);

            // The result holds 3 entries: 1 Offset plus 2 standard.
            return retVal;
        }

        /// <summary>
        /// Gives back the naming of the conversion parameter.
        /// </summary>
        /// <returns>Conversion parameter naming.</returns>
        private string[] ConversionNaming()
        {
            // First take extended scaling as the other parameters are sue for conversion.
            string[] extScaling = this.ExtScalingNaming();

            // New length +6 for the other additional parameters.
            string[] retVal = new string[extScaling.Length + 6];
            // The size is 3 scaling plus 6 display entries, 9 in total. This equals the nine
            // NumDisplayParams members before InputChannel.
            int idx = 0;

            // Copy extended scaling properties.
            for (int i = 0; i < extScaling.Length; i++)
            {
                // Add extended scaling conversion.
                retVal[idx++] = this.ToNameSpace(new string[] { this._conversion, extScaling[i] });
            }

            // Add additional parameters.
            retVal[idx++] = this.ToNameSpace(new string[] { this._conversion, this._intensityMode });
            // The order of the six additions is IntensityMode, IsLeftAligned, DotPosition,
            // DotMask, MinLength, MinNumOfDigits, and it must follow the enum.
            retVal[idx++] = this.ToNameSpace(new string[] { this._conversion, this._isLeftAligned });
            // This maps to DotPosition.
            retVal[idx++] = this.ToNameSpace(new string[] { this._conversion, this._dotPosition });
            // This maps to DotMask.
            retVal[idx++] = this.ToNameSpace(new string[] { this._conversion, this._dotMask });
            // This maps to MinLength.
            retVal[idx++] = this.ToNameSpace(new string[] { this._conversion, this._minLength });
            // This maps to MinNumOfDigits.
            retVal[idx++] = this.ToNameSpace(new string[] { this._conversion, this._minNumOfDigits });
            // The array is always full. Adding a seventh entry without changing the "+ 6" above
            // throws IndexOutOfRangeException.
            return retVal;
        }

        /// <summary>
        /// Gives back the naming of the S0 channel parameters.
        /// </summary>
        /// <returns>S0 channel parameter naming.</returns>
        private string[] S0ChannelNaming()
        {
            // The order is Energy then Power, matching ChEnergy and ChPower at the start of
            // S0ChParams.
            int idx = 0;
            // The size is fixed at 2 for the two channel kinds.
            string[] retVal = new string[2];

            // This is the Channels Energy part name.
            retVal[idx++] = this.ToNameSpace(new string[] { this._channels, this._energy });
            // This is the Channels Power part name.
            retVal[idx++] = this.ToNameSpace(new string[] { this._channels, this._power });
            // The array is returned full, with both slots set.
            return retVal;
        }

        /// <summary>
        /// Helper method for converting a string into a bool.
        /// </summary>
        /// <param name="boolVal">String to convert.</param>
        /// <param name="decodedVal">Decoded string.</param>
        /// <returns>True, if succeeded.</returns>
        public static bool DecodeBool(string boolVal, out bool decodedVal)
        {
            // Init.
            bool retVal = true;
            // decodedVal is false whenever the method returns false, so callers get a defined
            // value even on bad input. A null boolVal throws on ToLower before any check.
            decodedVal = false;

            // The match ignores case, so "TRUE" and "False" both decode. Anything else, such as
            // "1", " true" or an empty string, returns false. ToLower uses the current culture.
            if (boolVal.ToLower() == VAL_TRUE.ToLower())
            {
                // Exchange.
                decodedVal = true;
            }
            else if (boolVal.ToLower() == VAL_FALSE.ToLower())
            {
                // Exchange.
                decodedVal = false;
            }
            else
            {
                // Something went wrong.
                retVal = false;
            }

            // Gives back whether succeeded or not.
            return retVal;
        }

        /// <summary>
        /// Helper method for converting a bool into a string.
        /// </summary>
        /// <param name="boolVal">Bool to convert.</param>
        /// <returns>Encoded string.</returns>
        public static string EncodeBool(bool boolVal)
        {
            // The output is always the lowercase constants, so DecodeBool reads back whatever this
            // writes.
            if (!boolVal)
            {
                // Exchange.
                return VAL_FALSE;
            }

            // This pairs with the false branch, so the output is only ever "true" or "false".
            return VAL_TRUE;
        }

        /// <summary>
        /// Helper method to encode a string.
        /// </summary>
        /// <param name="strVal">String to encode.</param>
        /// <returns>Encoded string.</returns>
        public static string EncodeString(string strVal)
        {
            // Check for empty strings.
            if (strVal == null || strVal.Length == 0)
            {
                // Return an empty string.
                return QUOTE + QUOTE;
            }

            // Return what we get.
            return strVal;
        }

        /// <summary>
        /// Helper method to encode a string, stronger version..
        /// </summary>
        /// <param name="strVal">String to encode.</param>
        /// <returns>Encoded string.</returns>
        public static string EncodeStringEx(string strVal)
        {
            // Check for empty strings.
            if (strVal == null || strVal.Length == 0)
            {
                // Return an empty string.
                return STRING_TOKEN + STRING_TOKEN;
            }

            // Return what we get.
            return STRING_TOKEN + strVal + STRING_TOKEN;
        }

        /// <summary>
        /// Helper method to decode a string, stronger version of EncodeStringEx().
        /// </summary>
        /// <param name="strVal">String to decode.</param>
        /// <returns>Decoded encoded string.</returns>
        public static string DecodeStringEx(string strVal)
        {
            // Check for null.
            if (strVal == null)
            {
                // Empty string.
                return string.Empty;
            }

            // Clean up.
            return strVal.Trim(STRING_TOKEN.ToCharArray());
        }
    }
}
