/*
 * Hands out numbers from one counter that each call increments before reading. The number can be
 * prefixed with the current local year, the year and month, or the year, month and day. All
 * methods share the counter, and it is not reset when the date changes.
 */
using System;

namespace telvenia.util {
    /// <summary>
    /// 全局唯一编号
    /// </summary>
    public class Guid {
        //GUID
        private long m_guid;

        //构造
        public Guid() {
            m_guid = 0;
        }//func-end

        //构造
        public Guid(long _startGuid) {
            m_guid = _startGuid;
        }//func-end

        //自增的整数GUID
        public int GetInt32() {
            this.m_guid++;
            return (int)m_guid;
        }//func-end

        //自增的长整数GUID
        public long GetInt64() {
            this.m_guid++;
            return m_guid;
        }//func-end

        //根据年份
        public string GetYearGuid(int _length) {
            int _year = DateTime.Now.Year;
            m_guid++;
            string _guid = _year.ToString();
            // The "d" format pads the counter to at least _length digits, e.g. counter 7 with
            // _length 4 gives "0007"; a longer counter is not cut.
            _guid += m_guid.ToString("d" + _length.ToString());
            return _guid;
        }//func-end

        //根据年月
        public string GetMonthGuid(int _length) {
            int _year = DateTime.Now.Year;
            int _month = DateTime.Now.Month;
            m_guid++;
            // The "d2" month keeps the prefix at a fixed width, e.g. month 3 becomes "03".
            string _guid = _year.ToString() + _month.ToString("d2");
            _guid += m_guid.ToString("d" + _length.ToString());
            return _guid;
        }//func-end

        //根据年月日
        public string GetDayGuid(int _length) {
            int _year = DateTime.Now.Year;
            int _month = DateTime.Now.Month;
            int _day = DateTime.Now.Day;
            m_guid++;
            string _guid = _year.ToString() + _month.ToString("d2") + _day.ToString("d2");
            _guid += m_guid.ToString("d" + _length.ToString());
            return _guid;
        }//func-end

    }//cls-end
}
