/*
 * Date and time helpers that pack dates and times into integers and back, measure elapsed ticks,
 * seconds and days, and format a second count as text. They also count calendar or elapsed
 * differences, set the system clock, and convert to and from millisecond timestamps. Sleep and
 * AbortSleep share m_sleepState: Sleep runs only when the state is None and marks it Running while
 * it waits in 50 ms steps that pump Windows messages. AbortSleep ends that wait by moving the
 * state away from Running. The other methods keep no state.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using telvenia.collections.concurrent;
using telvenia.win32;

namespace telvenia.util
{
    public static class TimeAssist
    {
        /// <summary>
        /// A Sleep call made while this is not None returns at once, including one made from a
        /// message handled inside a running Sleep.
        /// </summary>
        static AsyncState m_sleepState = new AsyncState();
        /// <summary>
        /// Selects which half of a DateTime GetInt32 and GetDateTime handle; Normal matches neither
        /// branch.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public enum DateParts
        {
            Normal = 0,
            Date = 1,
            Time = 2
        }
        /// <summary>
        /// Unit for Diff; each value maps to one GetDiff helper.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public enum DateInterval
        {
            // 摘要: 间隔为年
            Year = 0,
            // 摘要:间隔为月
            Month = 1,
            // 摘要: 间隔为日
            Day = 2,
            // 摘要: 间隔为周
            Week = 3,
            // 摘要: 间隔为小时
            Hour = 4,
            // 摘要: 间隔为分钟
            Minute = 5,
            // 摘要: 间隔为秒
            Second = 6,
            // 摘要: 间隔为毫秒
            MilliSecond = 7,
            // 摘要: 间隔为季度
            Quarter = 8
        }

        /// <summary>
        /// Packs a date as (year * 13 + month) * 32 + day, which keeps the values in order;
        /// 2024-03-05 gives 842085. A time becomes seconds since midnight. DateParts.Normal returns
        /// 0.
        /// </summary>
        public static int GetInt32(DateTime _value,DateParts _part)
        {
            int retvalue = 0;
            if(_part == DateParts.Date)
            {
                retvalue = _value.Year;
                retvalue *= 13;
                retvalue += _value.Month;
                retvalue *= 32;
                retvalue += _value.Day;
            }
            else if(_part == DateParts.Time)
            {
                retvalue = _value.Hour;
                retvalue *= 60;
                retvalue += _value.Minute;
                retvalue *= 60;
                retvalue += _value.Second;
            }
            return retvalue;
        }
        /// <summary>
        /// Inverse of GetInt32. For Date, the day is value % 32, then the month is % 13 and the
        /// year is the rest. For Time, h holds the seconds, m the minutes and y the hours: 50430
        /// gives 30 s, then 840 gives 0 min and 14 h, so 14:00:30 on 0001-01-01. Normal returns
        /// 0001-01-01. A Date value that decodes to month 0 or day 0 makes the DateTime constructor
        /// throw.
        /// </summary>
        public static DateTime GetDateTime(int _value,DateParts _part)
        {
            int d, h, m, y;
            DateTime dt = new DateTime(1, 1, 1);
            if (_part == DateParts.Date)
            {
                d = _value % 32;
                _value /= 32;
                m = _value % 13;
                y = _value / 13;
                dt = new DateTime(y, m, d);
            }
            else if(_part == DateParts.Time)
            {
                h = _value % 60;
                _value /= 60;
                m = _value % 60;
                y = _value / 60;
                dt = new DateTime(1, 1, 1, y, m, h);
            }
            return dt;
        }
        /// <summary>
        /// Milliseconds since system start as a signed int, which turns negative after about 24.9
        /// days.
        /// </summary>
        public static int GetElapseTicks()
        {
            return (Environment.TickCount);
        }
        /// <summary>
        /// Milliseconds since _startticks, taken from an earlier GetElapseTicks(). Both values are
        /// read as unsigned, so a tick count that has gone negative still orders correctly. A start
        /// later than now is treated as the counter having wrapped. A start of 0 returns the raw
        /// tick count rather than a difference.
        /// </summary>
        public static int GetElapseTicks(int _startticks)
        {
            if (_startticks == 0)
            {
                return (Environment.TickCount);
            }
            uint startticks = (uint)_startticks;
            uint ticks = (uint)Environment.TickCount;
            uint result;
            if (startticks > ticks)
            {
                result = uint.MaxValue - startticks + ticks;
            }
            else
            {
                result = ticks - startticks;
            }
            return (int)result;
        }
        /// <summary>
        /// Whole seconds at 10,000,000 DateTime ticks each, truncated toward zero; a start in the
        /// future gives a negative count.
        /// </summary>
        public static int GetElapseSeconds(DateTime _starttime)
        {
            long ticks = DateTime.Now.Ticks - _starttime.Ticks;
            ticks /= 10000000L;
            return (int)ticks;
        }
        /// <summary>
        /// _startticks is a count of seconds from the fixed tick offset subtracted below, so it
        /// must come from that same base; the result is now minus that count.
        /// </summary>
        public static int GetElapseSeconds(int _startticks)
        {
            long ticks = DateTime.Now.Ticks;
            ticks -= 633979008000000000L;
            ticks /= 10000000L;
            ticks -= _startticks;
            return (int)ticks;
        }
        /// <summary>
        /// Days between the two calendar dates, ignoring time of day; one day is 864,000,000,000
        /// ticks.
        /// </summary>
        public static int GetElapseDays(DateTime _startdate)
        {
            long ticks = DateTime.Now.Date.Ticks - _startdate.Date.Ticks;
            ticks /= 864000000000L;
            return (int)ticks;
        }
        /// <summary>
        /// _startdays is a day number counted from DateTime's tick zero, 0001-01-01, as produced by
        /// DateTime.Now.Ticks / 864000000000.
        /// </summary>
        public static int GetElapseDays(int _startdays)
        {
            long ticks = DateTime.Now.Ticks;
            ticks /= 864000000000L;
            ticks -= _startdays;
            return (int)ticks;
        }
        /// <summary>
        /// Takes the date from _date and the hour, minute and second from _time; milliseconds are
        /// dropped and the Kind is Unspecified.
        /// </summary>
        public static DateTime Merge(DateTime _date, DateTime _time)
        {
            return new DateTime(_date.Year, _date.Month, _date.Day, _time.Hour, _time.Minute, _time.Second);
        }
        public static string GetWeekString(DateTime _value)
        {
            return GetWeekString((int)_value.DayOfWeek);
        }
        /// <summary>
        /// 0 is Sunday, as in DayOfWeek; numbers outside 0–6 give an empty string.
        /// </summary>
        public static string GetWeekString(int _week)
        {
            switch (_week)
            {
                case 0: return "星期日";
                case 1: return "星期一";
                case 2: return "星期二";
                case 3: return "星期三";
                case 4: return "星期四";
                case 5: return "星期五";
                case 6: return "星期六";
            }
            return string.Empty;
        }
        public static string GetFormatString(object _value, string _format)
        {
            return Convert.ToDateTime(_value).ToString(_format);
        }
        public static string GetTimeString(int _seconds)
        {
            return GetTimeString(_seconds, null);
        }
        /// <summary>
        /// Splits a second count into the units whose tokens appear in the format, then substitutes
        /// them. With no format, counts up to 86400 use hours, minutes and seconds, so 86400 gives
        /// "24:00:00". Larger or negative counts add a day field: 90061 gives 1 day and "01:01:01".
        /// A given format is lowercased, so HH and hh mean the same. A negative count is read as
        /// its unsigned value.
        /// </summary>
        public static string GetTimeString(int _seconds,string _format)
        {
            if (string.IsNullOrEmpty(_format))
            {
                if (_seconds > 86400 || _seconds < 0)
                {
                    _format = "d天 hh:mm:ss";
                }
                else
                {
                    _format = "hh:mm:ss";
                }
            }
            else
            {
                _format = _format.ToLower();
            }
            uint remainingSeconds = (uint)_seconds;
            uint m, h, d;
            m = 0;
            h = 0;
            d = 0;
            // A unit is split off only if its token appears; otherwise its amount stays in the
            // smaller units. With "mm:ss", 3700 seconds gives "61:40".
            // The d of "second" is no day token.
            if (_format.Contains("dd") || Regex.IsMatch(_format, "(?<!secon)d") || _format.Contains("day"))
            {
                d = remainingSeconds / 86400;
                remainingSeconds = remainingSeconds % 86400;
            }
            
            // The bare "h" test alone already covers "hh" and "hour", so any h in the format
            // splits off hours; the minute test below works the same way with "m".
            if (_format.Contains("hh")||_format.Contains("hour")||_format.Contains("h"))
            {
                h = remainingSeconds / 3600;
                remainingSeconds = remainingSeconds % 3600;
            }
            if (_format.Contains("minute") || _format.Contains("mm") || _format.Contains("m"))
            {
                m = remainingSeconds / 60;
                remainingSeconds = remainingSeconds % 60;
            }
            // Longer tokens are replaced before shorter ones so that "day" is not broken up by the
            // "d" pass, and the "d" pass skips the d of "second". Digits already inserted have no
            // letters, so later passes leave them alone.
            if (_format.Contains("day"))
            {
                _format = _format.Replace("day", d.ToString());
            }
            if (_format.Contains("dd"))
            {
                _format = _format.Replace("dd", d.ToString("00"));
            }
            if (_format.Contains("d"))
            {
                _format = Regex.Replace(_format, "(?<!secon)d", d.ToString());
            }
            if (_format.Contains("hour"))
            {
                _format = _format.Replace("hour", h.ToString());
            }
            if (_format.Contains("hh"))
            {
                _format = _format.Replace("hh", h.ToString("00"));
            }
            if (_format.Contains("h"))
            {
                _format = _format.Replace("h", h.ToString());
            }
            if (_format.Contains("minute"))
            {
                _format = _format.Replace("minute", m.ToString());
            }
            if (_format.Contains("mm"))
            {
                _format = _format.Replace("mm", m.ToString("00"));
            }
            if (_format.Contains("m"))
            {
                _format = _format.Replace("m", m.ToString());
            }
            if (_format.Contains("second"))
            {
                _format = _format.Replace("second", remainingSeconds.ToString());
            }
            if (_format.Contains("ss"))
            {
                _format = _format.Replace("ss", remainingSeconds.ToString("00"));
            }
            if (_format.Contains("s"))
            {
                _format = _format.Replace("s", remainingSeconds.ToString());
            }
            return _format;
        }
        /// <summary>
        /// Renders a minute count as hours and minutes with no padding and no sign: 65 and -65 both
        /// give "1:5".
        /// </summary>
        public static string GetMinutesString(int _value)
        {
            if (_value < 0) _value *= -1;
            int h,m;
            int value = _value;
            h = value / 60;
            m = value % 60;
            return string.Format("{0}:{1}", h, m);
        }
        /// <summary>
        /// Calls the helper for _interval, and an unmatched value returns 0. Year, Month and
        /// Quarter compare calendar fields, so 2023-12-31 to 2024-01-01 counts as one year. The
        /// other units truncate the elapsed TimeSpan toward zero, so 47 hours is one day.
        /// </summary>
        public static long Diff(DateTime _startdate, DateTime _enddate, DateInterval _interval)
        {
            long numVal = 0;
            switch (_interval)
            {
                case DateInterval.Year:
                    numVal = GetDiffYears(_startdate, _enddate);
                    break;
                case DateInterval.Month:
                    numVal = GetDiffMonths(_startdate, _enddate);
                    break;
                case DateInterval.Day:
                    numVal = GetDiffDays(_startdate, _enddate);
                    break;
                case DateInterval.Week:
                    numVal = GetDiffWeeks(_startdate, _enddate);
                    break;
                case DateInterval.Hour:
                    numVal = GetDiffHours(_startdate, _enddate);
                    break;
                case DateInterval.Minute:
                    numVal = GetDiffMinutes(_startdate, _enddate);
                    break;
                case DateInterval.Second:
                    numVal = GetDiffSeconds(_startdate, _enddate);
                    break;
                case DateInterval.MilliSecond:
                    numVal = GetDiffMilliseconds(_startdate, _enddate);
                    break;
                case DateInterval.Quarter:
                    numVal = GetDiffQuarters(_startdate, _enddate);
                    break;
            }
            return numVal;
        }
        static long GetDiffYears(DateTime _d1, DateTime _d2)
        {
            return _d2.Year - _d1.Year;
        }
        static long GetDiffMonths(DateTime _d1, DateTime _d2)
        {
            return (_d2.Year - _d1.Year) * 12 + (_d2.Month - _d1.Month);
        }
        static long GetDiffDays(DateTime _d1, DateTime _d2)
        {
            return (long)_d2.Subtract(_d1).TotalDays;
        }
        static long GetDiffWeeks(DateTime _d1, DateTime _d2)
        {
            return (long)(_d2.Subtract(_d1).TotalDays/7);
        }
        static long GetDiffHours(DateTime _d1, DateTime _d2)
        {
            return (long)(_d2.Subtract(_d1).TotalHours);
        }
        static long GetDiffMinutes(DateTime _d1, DateTime _d2)
        {
            return (long)_d2.Subtract(_d1).TotalMinutes;
        }
        static long GetDiffSeconds(DateTime _d1, DateTime _d2)
        {
            return (long)_d2.Subtract(_d1).TotalSeconds;
        }
        static long GetDiffMilliseconds(DateTime _d1, DateTime _d2)
        {
            return (long)_d2.Subtract(_d1).TotalMilliseconds;
        }
        static long GetDiffQuarters(DateTime _d1, DateTime _d2)
        {
            // Difference of calendar quarter numbers, each quarter being (month - 1) / 3 within
            // its year: March to April of the same year gives 1.
            return (long)((_d2.Year - _d1.Year) * 4) + (long)((_d2.Month - 1) / 3) - (long)((_d1.Month - 1) / 3);
        }

        public static void SetSystemTime(DateTime _value)
        {
            // The value is converted to UTC before it is packed into a SYSTEMTIME, because the
            // Win32 SetSystemTime call works in UTC.
            SYSTEMTIME st = new SYSTEMTIME(_value.ToUniversalTime());
            Win32Api.SetSystemTime(ref st);
        }
        public static long GetNowSeconds()
        {
            return GetSeconds(DateTime.Now);
        }
        /// <summary>
        /// The result is not a count of seconds: the fields are packed as decimal digits
        /// yyyyMMddHHmmss. 2024-03-05 14:07:09 gives 20240305140709, which sorts in time order, but
        /// the difference of two such values is not seconds.
        /// </summary>
        public static long GetSeconds(DateTime _value)
        {
            long seconds = _value.Year;
            seconds *= 100;
            seconds += _value.Month;
            seconds *= 100;
            seconds += _value.Day;
            seconds *= 100;
            seconds += _value.Hour;
            seconds *= 100;
            seconds += _value.Minute;
            seconds *= 100;
            seconds += _value.Second;
            return seconds;
        }
        public static long GetCenturySeconds(DateTime _value)
        {
            return GetCenturySeconds(_value, new DateTime(2000, 1, 1));
        }
        /// <summary>
        /// Convert.ToInt64 rounds the fractional seconds to the nearest whole number, ties to even,
        /// instead of truncating; a value before the base gives a negative count.
        /// </summary>
        public static long GetCenturySeconds(DateTime _value,DateTime _baseDate)
        {
            return Convert.ToInt64((_value - _baseDate).TotalSeconds);
        }
        /// <summary>
        /// Waits in 50 ms steps and calls Application.DoEvents after each one, so the UI keeps
        /// handling messages. The loop runs while the remainder is at least 0, so 120 ms and 100 ms
        /// both take three steps, about 150 ms. It stops early once AbortSleep moves the state away
        /// from Running. The state is set back to None after every run that got past the checks.
        /// </summary>
        public static void Sleep(int _millseconds)
        {
            if (_millseconds <= 0) return;
            if (!m_sleepState.Check(State.None))
            {
                return;
            }
            m_sleepState.Set(State.Running);
            while (_millseconds >= 0)
            {
                if (!m_sleepState.Check(State.Running))
                {
                    break;
                }
                Thread.Sleep(50);
                _millseconds -= 50;
                Application.DoEvents();//系统消息
            }
            m_sleepState.Set(State.None);
        }
        public static void AbortSleep()
        {
            // Moves the shared state to Aborted; a running Sleep sees it is no longer Running at
            // its next step and exits.
            m_sleepState.SetWhenEqual(State.Aborted,State.Running);
        }
        public static DateTime FromTimeStamp(long _value)
        {
            return FromTimeStamp(_value, new DateTime(1970, 1, 1));
        }
        public static DateTime FromTimeStamp(long _value,DateTime _baseDate)
        {
            // TimeZone.ToLocalTime treats a non-local base as UTC and shifts it to local time; the
            // _value milliseconds are then added to that local base.
            return TimeZone.CurrentTimeZone.ToLocalTime(_baseDate).AddMilliseconds(_value);
        }
        public static long ToTimeStamp()
        {
            return ToTimeStamp(DateTime.Now, new DateTime(1970, 1, 1));
        }
        public static long ToTimeStamp(DateTime _value)
        {
            return ToTimeStamp(_value,new DateTime(1970,1,1));
        }
        public static long ToTimeStamp(DateTime _value,DateTime _baseDate)
        {
            // Milliseconds from _baseDate to _value, truncated toward zero; neither value is
            // converted between time zones.
            return (long)(_value-_baseDate).TotalMilliseconds;
        }
    }
}
