/*
 * Models a weekly shift schedule: for every weekday, a fixed array of MaxShiftCount shifts, each
 * with MaxPauseCount pause slots. All times are compared by time of day only, through
 * NormalizeTime. A shift whose Begin is later than its End runs over midnight, and so does such a
 * pause. GetShift is the core: it finds the running shift and the weekday on which that shift
 * began. The pause, elapsed-time, target and trend queries all build on it, so they interpret the
 * current time the same way.
 */
using System;
using System.Collections.Generic;

namespace DispManager.Components.ShiftPlanning {
    public class ShiftPlan {
        /// <summary>
        /// Static and shared by all plans. The constructor and SetShiftData size and check arrays
        /// against these values.
        /// </summary>
        public static int MaxPauseCount=6;
        public static int MaxShiftCount=4;

        /// <summary>
        /// Filled for all seven weekdays by the constructor, so day lookups never miss. Shift
        /// indexes outside 0 to MaxShiftCount-1 throw.
        /// </summary>
        private Dictionary<DayOfWeek, ShiftData[]> _days=new Dictionary<DayOfWeek, ShiftData[]>();
        public ShiftPlan(int pauseCount) {
            if (pauseCount<0)
                throw new ArgumentException("pauseCount <0");
            if (pauseCount>MaxPauseCount)
                throw new ArgumentException("pauseCount >MaxPauseCount");

            PauseCount=pauseCount;

            // Every new shift starts disabled, with its first pauseCount pause slots enabled.
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek))) {
                ShiftData[] shiftDatas=new ShiftData[MaxShiftCount];
                for (int i=0;i<shiftDatas.Length;i++) {
                    shiftDatas[i]=CreateShiftData(PauseCount);
                }
                _days.Add(day, shiftDatas);
            }
        }
        public int PauseCount { get; private set; }

        /// <summary>
        /// Returns the stored array itself, so assigning its elements changes the plan.
        /// </summary>
        public ShiftData[] GetShiftData(DayOfWeek day) {
            return _days[day];
        }
        /// <summary>
        /// The array is stored as given, and it must have exactly MaxShiftCount entries, one per
        /// shift slot.
        /// </summary>
        public void SetShiftData(DayOfWeek day, ShiftData[] data) {
            if (data==null)
                throw new ArgumentNullException("data");
            if (data.Length!=MaxShiftCount)
                throw new ArgumentException("data.Length != MaxShiftCount");

            _days[day]=data;
        }


        public bool IsShiftEnabled(DayOfWeek shiftDay, int shiftIndex) {
            return _days[shiftDay][shiftIndex].Enabled;
        }
        public TimeSpan GetNetWorkingTime(DayOfWeek shiftDay, int shiftIndex) {
            return _days[shiftDay][shiftIndex].NetWorkingTime;
        }
        public TimeSpan GetCycleTime(DayOfWeek shiftDay, int shiftIndex) {
            return _days[shiftDay][shiftIndex].CycleTime;
        }
        public int GetTargetValue(DayOfWeek shiftDay, int shiftIndex) {
            return _days[shiftDay][shiftIndex].TargetValue;
        }

        /// <summary>
        /// Reports the weekday on which the running shift began. Just after midnight that can be
        /// yesterday.
        /// </summary>
        public bool GetShift(out DayOfWeek shiftDay, out int shiftIndex) {
            return GetShift(DateTime.Now, out shiftIndex, out shiftDay);
        }
        public bool IsShift() {
            int shiftIndex;
            DayOfWeek shiftDay;
            return GetShift(DateTime.Now, out shiftIndex, out shiftDay);
        }

        /// <summary>
        /// Returns the index of the first enabled pause that contains the current time, or -1 when
        /// no shift runs or no pause matches.
        /// </summary>
        public bool GetPause(out DayOfWeek shiftDay, out int shiftIndex, out int pauseIndex) {
            pauseIndex=-1;

            if (!GetShift(DateTime.Now, out shiftIndex, out shiftDay))
                return false;

            DateTime normalizedTime=NormalizeTime(DateTime.Now);
            DayOfWeek dayOfWeek=DateTime.Now.DayOfWeek;

            // dayOfWeek equal to shiftDay means the time is still before the midnight of a shift
            // that crosses it.
            ShiftData shiftData=_days[shiftDay][shiftIndex];

            for (int i=0; i<shiftData.PauseCount; i++) {
                pauseIndex=i;

                if (!shiftData.IsPauseEnabled(i))
                    continue;

                //no shift over midnight
                if (!IsShiftOverMidnight(shiftData)) {
                    if (normalizedTime>=shiftData.GetPauseBegin(i)&&normalizedTime<shiftData.GetPauseEnd(i))
                        return true;
                } else {
                    //shift over midnight
                    if (dayOfWeek==shiftDay) {
                        // Before midnight, a pause crossing midnight has started once its begin
                        // time has passed. After midnight, it lasts until its end time.
                        if (!IsPauseOverMidnight(shiftData, i)) {
                            if (normalizedTime>=shiftData.GetPauseBegin(i)&&normalizedTime<shiftData.GetPauseEnd(i))
                                return true;
                        } else {
                            if (normalizedTime>=shiftData.GetPauseBegin(i))
                                return true;
                        }
                    } else {
                        // After midnight, a pause that does not cross midnight is tested by its
                        // plain begin and end times.
                        if (!IsPauseOverMidnight(shiftData, i)) {
                            if (normalizedTime>=shiftData.GetPauseBegin(i)&&normalizedTime<shiftData.GetPauseEnd(i))
                                return true;
                        } else {
                            if (normalizedTime<shiftData.GetPauseEnd(i))
                                return true;
                        }
                    }
                }
            }
            pauseIndex=-1;
            return false;
        }
        public bool IsPause() {
            int shiftIndex;
            DayOfWeek shiftDay;
            int pauseIndex;
            return GetPause(out shiftDay, out shiftIndex, out pauseIndex);
        }

        /// <summary>
        /// Working time means a shift is running and no enabled pause contains the current time.
        /// </summary>
        public bool IsWorkingTime() {
            int shiftIndex;
            DayOfWeek shiftDay;
            if (!GetShift(DateTime.Now, out shiftIndex, out shiftDay))
                return false;

            return !IsPause();
        }

        /// <summary>
        /// Returns -1 when no shift is running. GetCycleTime returns minus one second in that case.
        /// </summary>
        public int GetTargetValue() {
            int shiftIndex;
            DayOfWeek shiftDay;
            if (!GetShift(DateTime.Now, out shiftIndex, out shiftDay))
                return -1;

            return _days[shiftDay][shiftIndex].TargetValue;
        }
        public TimeSpan GetCycleTime() {
            int shiftIndex;
            DayOfWeek shiftDay;
            if (!GetShift(DateTime.Now, out shiftIndex, out shiftDay))
                return TimeSpan.FromSeconds(-1);

            return _days[shiftDay][shiftIndex].CycleTime;
        }

        /// <summary>
        /// Projects the count reached so far onto the whole net working time of the shift. For
        /// example, 100 pieces after 3600 working seconds of a 7-hour shift gives 100 / 3600 ×
        /// 25200 = 700.
        /// </summary>
        public int GetActualTrend(int actualValue) {
            int shiftIndex;
            DayOfWeek shiftDay;
            if (!GetShift(DateTime.Now, out shiftIndex, out shiftDay))
                return -1;

            TimeSpan elapsed;
            if (!GetElapsedWorkingTime(DateTime.Now, out elapsed))
                return -1;

            if (elapsed.TotalSeconds<=0)
                return -1;

            ShiftData shiftData=_days[shiftDay][shiftIndex];

            return (int)((actualValue/elapsed.TotalSeconds)*shiftData.NetWorkingTime.TotalSeconds);
        }
        public int GetActualTarget() {
            int shiftIndex;
            DayOfWeek shiftDay;
            if (!GetShift(DateTime.Now, out shiftIndex, out shiftDay))
                return -1;

            TimeSpan elapsed;
            if (!GetElapsedWorkingTime(DateTime.Now, out elapsed))
                return -1;

            if (elapsed.TotalSeconds<=0)
                return -1;

            ShiftData shiftData=_days[shiftDay][shiftIndex];

            // Returns how many cycles fit into the elapsed working time, or 0 when the cycle time
            // is not positive. For example, 3600 seconds at a 30-second cycle gives 120.
            return shiftData.CycleTime.TotalSeconds<=0 ? 0 : (int)(elapsed.TotalSeconds/shiftData.CycleTime.TotalSeconds);
        }

        public bool GetElapsedWorkingTime(out TimeSpan elapsed) {
            return GetElapsedWorkingTime(DateTime.Now, out elapsed);
        }
        /// <summary>
        /// Adds up every shift slot of today plus the part after midnight of yesterday's last
        /// shift, if that shift crosses midnight.
        /// </summary>
        public TimeSpan GetElapsedDayWorkingTime() {
            TimeSpan totalElapsedTime=TimeSpan.FromSeconds(0);
            DateTime now=DateTime.Now;

            for (int i=0;i<MaxShiftCount;i++)
                totalElapsedTime+=GetElapsedWorkingTime(now, i);
            totalElapsedTime+=GetElapsedPrevDayWorkingTime(now);

            return totalElapsedTime;
        }

        private ShiftData CreateShiftData(int pauseCount) {
            if (pauseCount<0)
                throw new ArgumentException("pauseCount <0");
            if (pauseCount>MaxPauseCount)
                throw new ArgumentException("pauseCount >MaxPauseCount");

            // Always allocates MaxPauseCount pause slots. The requested count only decides how
            // many of them start enabled.
            ShiftData shiftData=new ShiftData(MaxPauseCount);
            shiftData.Enabled=false;
            for (int i=0;i<shiftData.PauseCount;i++) {
                bool enabled=i<pauseCount;
                shiftData.SetPauseEnabled(i, enabled);
            }
            return shiftData;
        }

        //shiftDay is the day the shift began
        private bool GetShift(DateTime time, out int shiftIndex, out DayOfWeek shiftDay) {
            // Today's shifts are checked first. A shift crossing midnight matches from its begin
            // time up to midnight. Any other shift matches within its begin and end times, end
            // excluded.
            DateTime normalizedTime=NormalizeTime(time);
            shiftDay=time.DayOfWeek;

            ShiftData[] shiftDatas=_days[shiftDay];

            //look who's working today or have begun to work today
            for (int i=0; i<shiftDatas.Length; i++) {
                if (!shiftDatas[i].Enabled)
                    continue;

                // A shift whose Begin equals its End does not count as crossing midnight, and the
                // check below can then never match it.
                if (IsShiftOverMidnight(shiftDatas[i])) {
                    if (normalizedTime>=shiftDatas[i].Begin) {
                        shiftIndex=i;
                        return true;
                    }
                } else {
                    //today is working day
                    if (normalizedTime>=shiftDatas[i].Begin&&normalizedTime<shiftDatas[i].End) {
                        shiftIndex=i;
                        return true;
                    }
                }
            }
            //no shift at today or a shift begun but isn't over midnight, look at yesterday if yesterday is still a shif which is over midnight
            shiftDay=PreviousDay(time.DayOfWeek);
            shiftDatas=_days[shiftDay];
            // Only yesterday's last slot can carry over into today. For example, Monday's slot 3
            // at 22:00–06:00 matches at 03:00 on Tuesday, with shiftDay Monday and index 3.
            shiftIndex=shiftDatas.Length-1;

            if (shiftDatas[shiftIndex].Enabled&&IsShiftOverMidnight(shiftDatas[shiftIndex])) {
                if (normalizedTime<shiftDatas[shiftIndex].End) {
                    return true;
                }
            }

            shiftIndex=-1;
            return false;
        }
        private bool IsShiftOverMidnight(ShiftData shiftData) {
            return shiftData.Begin>shiftData.End;
        }
        private bool IsPauseOverMidnight(ShiftData shiftData, int pauseIndex) {
            return shiftData.GetPauseBegin(pauseIndex)>shiftData.GetPauseEnd(pauseIndex);
        }
        /// <summary>
        /// Sunday is 0, so its previous day wraps to 6, which is Saturday.
        /// </summary>
        private DayOfWeek PreviousDay(DayOfWeek day) {
            int dayInt=(int)day-1;
            dayInt=dayInt>=0 ? dayInt : 6;
            return ((DayOfWeek[])Enum.GetValues(typeof(DayOfWeek)))[dayInt];
        }
        /// <summary>
        /// Sums the pause time already spent in the running shift: the full length of each finished
        /// pause and the partial length of a pause in progress.
        /// </summary>
        private TimeSpan GetElapsedPauseTime(DateTime time) {
            TimeSpan elapsedPauseTime=new TimeSpan(0);
            DateTime normalizedTime=NormalizeTime(time);

            int shiftIndex;
            DayOfWeek shiftDay;
            if (!GetShift(time, out shiftIndex, out shiftDay))
                return elapsedPauseTime;

            ShiftData shiftData=_days[shiftDay][shiftIndex];
            if (!IsShiftOverMidnight(shiftData)) {
                for (int i=0; i<shiftData.PauseCount; i++) {
                    if (!shiftData.IsPauseEnabled(i))
                        continue;

                    if (normalizedTime>=shiftData.GetPauseBegin(i)) {
                        if (normalizedTime>=shiftData.GetPauseEnd(i)) {
                            elapsedPauseTime+=(shiftData.GetPauseEnd(i)-shiftData.GetPauseBegin(i));
                        } else {
                            elapsedPauseTime+=(normalizedTime-shiftData.GetPauseBegin(i));
                        }
                    }
                }
            } else {
                DayOfWeek day=time.DayOfWeek;
                for (int i=0; i<shiftData.PauseCount; i++) {
                    if (!shiftData.IsPauseEnabled(i))
                        continue;

                    if (day==shiftDay) {
                        if (!IsPauseOverMidnight(shiftData, i)) {
                            // On the starting day, only pauses beginning at or after the shift
                            // begin lie before midnight. Earlier begin times belong to the part
                            // after midnight.
                            if (normalizedTime>=shiftData.GetPauseBegin(i)&&shiftData.GetPauseBegin(i)>=shiftData.Begin) {
                                if (normalizedTime>=shiftData.GetPauseEnd(i)) {
                                    elapsedPauseTime+=(shiftData.GetPauseEnd(i)-shiftData.GetPauseBegin(i));
                                } else {
                                    elapsedPauseTime+=(normalizedTime-shiftData.GetPauseBegin(i));
                                }
                            }
                        } else {
                            if (normalizedTime>=shiftData.GetPauseBegin(i)) {
                                elapsedPauseTime+=(normalizedTime-shiftData.GetPauseBegin(i));
                            }
                        }
                    } else {
                        if (!IsPauseOverMidnight(shiftData, i)) {
                            // After midnight, a pause that does not cross midnight and starts at
                            // or after the shift begin lay entirely before midnight, so all of it
                            // counts.
                            if (shiftData.GetPauseBegin(i)>=shiftData.Begin) {
                                elapsedPauseTime+=(shiftData.GetPauseEnd(i)-shiftData.GetPauseBegin(i));
                            } else if (normalizedTime>=shiftData.GetPauseBegin(i)) {
                                if (normalizedTime>=shiftData.GetPauseEnd(i)) {
                                    elapsedPauseTime+=(shiftData.GetPauseEnd(i)-shiftData.GetPauseBegin(i));
                                } else {
                                    elapsedPauseTime+=(normalizedTime-shiftData.GetPauseBegin(i));
                                }
                            }
                        } else {
                            // Adding 24 hours turns the negative difference across midnight into a
                            // real duration. For a pause from 23:30 to 00:30, the result is 45
                            // minutes at 00:15 and 1 hour from 00:30 on.
                            if (normalizedTime<=shiftData.GetPauseEnd(i)) {
                                TimeSpan pause=(normalizedTime-shiftData.GetPauseBegin(i))+TimeSpan.FromHours(24);
                                elapsedPauseTime+=pause;
                            } else {
                                TimeSpan pause=(shiftData.GetPauseEnd(i)-shiftData.GetPauseBegin(i))+TimeSpan.FromHours(24);
                                elapsedPauseTime+=pause;
                            }
                        }
                    }
                }
            }

            return elapsedPauseTime;
        }
        /// <summary>
        /// Returns false when no shift is running. Otherwise the result is the time since the shift
        /// began, minus the pause time spent.
        /// </summary>
        private bool GetElapsedWorkingTime(DateTime time, out TimeSpan elapsed) {
            elapsed=new TimeSpan(0);
            int shiftIndex;
            DayOfWeek shiftDay;
            if (!GetShift(time, out shiftIndex, out shiftDay))
                return false;

            DateTime normalizedTime=NormalizeTime(time);
            ShiftData shiftData=_days[shiftDay][shiftIndex];
            TimeSpan pause=GetElapsedPauseTime(time);
            if (!IsShiftOverMidnight(shiftData)) {
                elapsed=normalizedTime-shiftData.Begin-pause;
            } else {
                DayOfWeek day=time.DayOfWeek;
                if (shiftDay==day) {
                    elapsed=normalizedTime-shiftData.Begin-pause;
                } else {
                    // After midnight, the span is the rest of the starting day plus the time since
                    // midnight. For a start at 22:00, at 02:00 that is 2 h + 2 h = 4 h before
                    // pauses.
                    TimeSpan b=new TimeSpan(shiftData.Begin.Hour, shiftData.Begin.Minute, shiftData.Begin.Second);
                    TimeSpan n=new TimeSpan(normalizedTime.Hour, normalizedTime.Minute, normalizedTime.Second);

                    elapsed=TimeSpan.FromHours(24)-b;
                    elapsed+=n;
                    elapsed-=pause;
                }

            }
            return true;
        }
        /// <summary>
        /// Looks only at the given slot of the current weekday. Its pause time comes from
        /// GetElapsedPauseTime, which measures the shift that GetShift finds for the time.
        /// </summary>
        private TimeSpan GetElapsedWorkingTime(DateTime time, int shiftIndex) {
            TimeSpan elapsed=TimeSpan.FromSeconds(0);
            DateTime now=time;
            DayOfWeek day=now.DayOfWeek;

            ShiftData shiftData=_days[day][shiftIndex];
            if (!shiftData.Enabled)
                return elapsed;
            DateTime normalizedTime=NormalizeTime(time);

            if (!IsShiftOverMidnight(shiftData)) {
                // A finished shift that does not cross midnight counts its configured
                // NetWorkingTime, not a computed span. A shift that has not begun counts zero.
                if (normalizedTime>=shiftData.End) {
                    elapsed=shiftData.NetWorkingTime;
                } else if (normalizedTime>=shiftData.Begin&&normalizedTime<shiftData.End) {
                    TimeSpan pause=GetElapsedPauseTime(time);
                    elapsed=normalizedTime-shiftData.Begin-pause;
                }
            } else {
                if (normalizedTime>=shiftData.Begin) {
                    TimeSpan pause=GetElapsedPauseTime(time);
                    elapsed=normalizedTime-shiftData.Begin-pause;
                }
            }
            return elapsed;
        }
        /// <summary>
        /// Counts only the time after midnight of yesterday's last slot, and only when that slot is
        /// enabled and crosses midnight.
        /// </summary>
        private TimeSpan GetElapsedPrevDayWorkingTime(DateTime time) {
            TimeSpan elapsed=TimeSpan.FromSeconds(0);
            DateTime now=time;
            DayOfWeek today=now.DayOfWeek;
            DayOfWeek yesterday=PreviousDay(today);

            int lastShiftIndex=_days[yesterday].Length-1;
            ShiftData shiftData=_days[yesterday][lastShiftIndex];
            DateTime normalizedTimeNow=NormalizeTime(time);

            if (!shiftData.Enabled)
                return elapsed;

            if (!IsShiftOverMidnight(shiftData))
                return elapsed;

            // The time since midnight is capped at the shift end. For a 22:00–06:00 shift, 03:30
            // gives 3.5 h and 09:00 gives 6 h, each minus the pause time after midnight.
            if (normalizedTimeNow<=shiftData.End)
                elapsed=new TimeSpan(normalizedTimeNow.Hour, normalizedTimeNow.Minute, normalizedTimeNow.Second)-GetElapsedPrevDayPauseTime(time);
            else
                elapsed=new TimeSpan(shiftData.End.Hour, shiftData.End.Minute, shiftData.End.Second)-GetElapsedPrevDayPauseTime(time);

            return elapsed;
        }
        private TimeSpan GetElapsedPrevDayPauseTime(DateTime time) {
            TimeSpan elapsedPauseTime=TimeSpan.FromSeconds(0);
            DateTime now=time;
            DayOfWeek today=now.DayOfWeek;
            DayOfWeek yesterday=PreviousDay(today);

            int lastShiftIndex=_days[yesterday].Length-1;
            ShiftData shiftData=_days[yesterday][lastShiftIndex];
            DateTime normalizedTimeNow=NormalizeTime(time);

            for (int i=0; i<shiftData.PauseCount; i++) {
                if (!shiftData.IsPauseEnabled(i))
                    continue;

                if (IsPauseOverMidnight(shiftData, i)) {
                    // A crossing pause lies after midnight from midnight up to its end.
                    if (normalizedTimeNow>=shiftData.GetPauseEnd(i))
                        elapsedPauseTime+=shiftData.GetPauseEnd(i).TimeOfDay;
                    else
                        elapsedPauseTime+=normalizedTimeNow.TimeOfDay;
                    continue;
                }

                // A pause that does not cross midnight and begins at or after the shift begin lay
                // before midnight, so it is skipped here.
                if (shiftData.GetPauseBegin(i)>=shiftData.Begin)
                    continue;

                // The remaining pauses lie after midnight and count fully once ended, partially
                // while running.
                if (normalizedTimeNow>=shiftData.GetPauseBegin(i)) {
                    if (normalizedTimeNow>=shiftData.GetPauseEnd(i)) {
                        elapsedPauseTime+=(shiftData.GetPauseEnd(i)-shiftData.GetPauseBegin(i));
                    } else {
                        elapsedPauseTime+=(normalizedTimeNow-shiftData.GetPauseBegin(i));
                    }
                }
            }
            return elapsedPauseTime;
        }

        public static DateTime NormDefaultTime() {
            return new DateTime(1972, 12, 24, 0, 0, 0);
        }
        /// <summary>
        /// Maps any time onto one fixed date, so that comparisons and differences depend only on
        /// hour, minute and second.
        /// </summary>
        public static DateTime NormalizeTime(DateTime time) {
            return new DateTime(1972, 12, 24, time.Hour, time.Minute, time.Second);
        }
        /// <summary>
        /// Takes only the hours, minutes and seconds components, so whole days are dropped. For
        /// example, 1 day 2 hours becomes 02:00.
        /// </summary>
        public static DateTime NormalizeTime(TimeSpan span) {
            return new DateTime(1972, 12, 24, span.Hours, span.Minutes, span.Seconds);
        }
        public static DateTime NormalizeTime(int hour, int minute, int second) {
            return new DateTime(1972, 12, 24, hour, minute, second);
        }
    }
    [Serializable]
    struct ShiftState {
        public bool IsShift { get; set; }
        public DayOfWeek ShiftDay { get; set; }
        public int ShiftIndex { get; set; }
        public bool IsPause { get; set; }
        public int PauseIndex { get; set; }
        public TimeSpan NetWorkingTime { get; set; }
        public TimeSpan CycleTime { get; set; }
        public int TargetValue { get; set; }
    }
}
