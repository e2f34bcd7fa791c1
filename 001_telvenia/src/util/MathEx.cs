using System;
using System.Drawing;

namespace telvenia.util
{
    /// <summary>
    /// 數學公式類
    /// </summary>
    public static class MathEx
    {
           
        /// <summary>
        /// 計算兩點的坐標
        /// </summary>
        /// <param name="_startPoint">起始座標</param>
        /// <param name="_angle">角度</param>
        /// <param name="_distance">距離</param>
        /// <returns>目標座標</returns>
        public static PointF CalcPointF(PointF _startPoint, double _angle, double _distance)
        {
            double x, y;    // 結果
            double radian;  // 角度轉成弳度 

            // The angle is in degrees. On screen, Y grows downward, so a positive angle turns
            // clockwise from the +X axis. For example, 90° with distance 10 from (0,0) gives
            // (0,10).
            radian = _angle * Math.PI / 180.0;
            // 計算終點坐標
            x = _startPoint.X + _distance * Math.Cos(radian);
            y = _startPoint.Y + _distance * Math.Sin(radian);

            // The double result is narrowed to float and can lose precision at large coordinates.
            return new PointF(Convert.ToSingle(x), Convert.ToSingle(y));

        }


        /// <summary>
        /// 計算兩點的坐標
        /// </summary>
        /// <param name="_startPoint">起始座標</param>
        /// <param name="_angle">角度</param>
        /// <param name="_distance">距離</param>
        /// <returns>目標座標</returns>
        public static Point CalcPoint(Point _startPoint, double _angle, double _distance)
        {
            double x, y;    // 結果
            double radian;  // 角度轉成弳度

            radian = _angle * Math.PI / 180.0;
            // 計算終點坐標
            x = _startPoint.X + _distance * Math.Cos(radian);
            y = _startPoint.Y + _distance * Math.Sin(radian);

            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
            // neighbour. So x=2.5 becomes 2 and 3.5 becomes 4.
            return new Point(Convert.ToInt32(x), Convert.ToInt32(y));

        }			

        /// <summary>
        /// 計算兩個點的角度
        /// </summary>
        /// <param name="_startPoint">起點</param>
        /// <param name="_endPoint">終點</param>
        /// <returns>角度</returns>
        public static double CalcAngle(PointF _startPoint, PointF _endPoint)
        {
            // 透析 atan2()函式。

            // 12 Qs | 3 Qs  
            // -------------
            // 9  Qs | 6 Qs

            double x = _endPoint.X - _startPoint.X;
            double y = _endPoint.Y - _startPoint.Y;

            // When the end is above the start in screen coordinates, this flips y to positive, so
            // atan2 gives the size of the angle within 0 to π; its sign is given back below.
            if (_startPoint.Y > _endPoint.Y)
            {
                y = y * (-1);
            }

            // atan2 返回的結果是從 -PI 至 PI 的角度定位
            double radian = Math.Atan2(y, x);

            // The radians are converted to degrees, matching the degree input of CalcPoint and
            // CalcPointF. An end above the start gets a negative angle (-180 to 0), so CalcPoint
            // goes back towards it.
            double angle = radian * 180 / Math.PI;
            if (_startPoint.Y > _endPoint.Y) angle = -angle;

            return angle;
        }

        /// <summary>
        /// 計算兩點 距離
        /// </summary>
        /// <param name="_x">點 X</param>
        /// <param name="_y">點 Y</param>
        /// <param name="_x2">點 X2</param>
        /// <param name="_y2">點 Y2</param>
        /// <returns></returns>
        public static double P2PDistance(int _x, int _y, int _x2, int _y2)
        {
            // The ints are widened to float, which is exact only up to 2^24 in magnitude.
            return P2PDistance((float)_x, (float)_y, (float)_x2, (float)_y2);
        }

        /// <summary>
        /// 計算兩點 距離
        /// </summary>
        /// <param name="_x">點 X</param>
        /// <param name="_y">點 Y</param>
        /// <param name="_x2">點 X2</param>
        /// <param name="_y2">點 Y2</param>
        /// <returns></returns>
        public static double P2PDistance(float _x, float _y, float _x2, float _y2)
        {
            double dx = _x - _x2;
            double dy = _y - _y2;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// 計算兩點 距離
        /// </summary>
        /// <param name="_x">點 X</param>
        /// <param name="_y">點 Y</param>
        /// <param name="_x2">點 X2</param>
        /// <param name="_y2">點 Y2</param>
        /// <returns></returns>
        public static double P2PDistance(double _x, double _y, double _x2, double _y2)
        {
            double dx = _x - _x2;
            double dy = _y - _y2;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// 計算兩點 距離
        /// </summary>
        /// <param name="_pt1">點 1</param>
        /// <param name="_pt2">點 2</param>
        /// <returns></returns>
        public static double P2PDistance(PointF _pt1, PointF _pt2)
        {
            return P2PDistance(_pt1.X, _pt1.Y, _pt2.X, _pt2.Y);
        }

        /// <summary>
        /// 計算兩點 距離
        /// </summary>
        /// <param name="_pt1">點 1</param>
        /// <param name="_pt2">點 2</param>
        /// <returns></returns>
        public static double P2PDistance(Point _pt1, Point _pt2)
        {
            return P2PDistance((float)_pt1.X, (float)_pt1.Y, (float)_pt2.X, (float)_pt2.Y);
        }
       

        /// <summary>
        /// 計算點到線段的 距離
        /// </summary>
        /// <param name="_x">點</param>
        /// <param name="_y">點</param>
        /// <param name="_startX">線段開始 點</param>
        /// <param name="_startY">線段開始 點</param>
        /// <param name="_endX">線段結尾 點</param>
        /// <param name="_endY">線段結尾 點</param>
        /// <returns>距離</returns>
        public static double P2LDistance(int _x, int _y,
            int _startX, int _startY, int _endX, int _endY)
        {
            // The ints are converted to float so that one implementation handles the segment math.
            return P2LDistance((float)_x, (float)_y,
                (float)_startX, (float)_startY, (float)_endX, (float)_endY);
        }

        /// <summary>
        /// 計算點到線段的 距離
        /// </summary>
        /// <param name="_x">點</param>
        /// <param name="_y">點</param>
        /// <param name="_startX">線段開始 點</param>
        /// <param name="_startY">線段開始 點</param>
        /// <param name="_endX">線段結尾 點</param>
        /// <param name="_endY">線段結尾 點</param>
        /// <returns>距離</returns>
        public static double P2LDistance(float _x, float _y,
            float _startX, float _startY, float _endX, float _endY)
        {
            // c is the segment length, b the distance from the start to the point, and a the
            // distance from the end to the point. The checks below depend on these roles.
            double c = P2PDistance(_startX, _startY, _endX, _endY);      // 計算 線段 距離
            double b = P2PDistance(_startX, _startY, _x, _y);            // 計算 線段開始到判斷點的 距離
            double a = P2PDistance(_endX, _endY, _x, _y);                // 計算 線段結尾到判斷點的 距離

            // Either distance at or under 0.0001 means the point sits on an endpoint, so it counts
            // as touching the segment and the result is 0. This test runs before the length check,
            // so a point on a zero-length segment also gives 0.
            if (a <= 0.0001 || b <= 0.0001)
            {
                return 0;
            }

            // 線段 距離 (如果0或很小)，回傳單獨一點
            if (c <= 0.0001) 
            {
                return b;
            }

            // If a² ≥ b² + c², the angle at the start point is right or obtuse, so the closest
            // point of the segment is its start. For example, point (0,5) on segment (0,0)-(10,0)
            // gives a²=125 and b²+c²=125, so the result is b=5.
            if (a * a >= c * c + b * b)
            {
                return b;
            }

            // This is the same test for the angle at the end point. The closest point is then the
            // segment's end, so the result is a.
            if (b * b >= c * c + a * a)
            {
                return a;
            }

            // Both end angles are acute here, so the foot of the perpendicular lies inside the
            // segment. For example, point (5,3) on (0,0)-(10,0) gives c=10 and a=b≈5.831. Then
            // p≈10.831, the area s=15 and the height 2·15/10=3.
            double p = (c + b + a) / 2; // 半周长
            double s = Math.Sqrt(p * (p - c) * (p - b) * (p - a)); // 海伦公式求面积
            return 2 * s / c; // 返回点到线的距离（利用三角形面积公式求高）
        }


        /// <summary>
        /// 計算點到線段的 距離
        /// </summary>
        /// <param name="_pt">點</param>
        /// <param name="_start">線段開始 點</param>
        /// <param name="_end">線段結尾 點</param>
        /// <returns>距離</returns>
        public static double P2LDistance(Point _pt,
            Point _start, Point _end)
        {
            return P2LDistance((float)_pt.X, (float)_pt.Y,
                (float)_start.X, (float)_start.Y, (float)_end.X, (float)_end.Y);
        }

        /// <summary>
        /// 計算點到線段的 距離
        /// </summary>
        /// <param name="_pt">點</param>
        /// <param name="_start">線段開始 點</param>
        /// <param name="_end">線段結尾 點</param>
        /// <returns>距離</returns>
        public static double P2LDistance(PointF _pt, 
            PointF _start, PointF _end)
        {
            return P2LDistance(_pt.X, _pt.Y, 
                _start.X, _start.Y, _end.X, _end.Y);
        }

        /// <summary>
        /// 判斷座標是否在某個區域 (GraphicsPath(Region))
        /// </summary>
        /// <param name="_x"> X點 </param>
        /// <param name="_y"> Y點 </param>
        /// <param name="_rgn">區域</param>
        /// <returns>是否在某區域</returns>
        public static bool InRegion(float _x, float _y, Region _rgn)
        {
            // A null region counts as containing no point.
            if (_rgn != null)
            {
                return _rgn.IsVisible(_x, _y);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 交換整數
        /// </summary>
        /// <param name="_n1">數1</param>
        /// <param name="_n2">數2</param>
        public static void Swap(ref int _n1, ref int _n2)
        {
            int iTemp;

            iTemp = _n1;
            _n1 = _n2;
            _n2 = iTemp;
        }

        /// <summary>
        /// 交換小數
        /// </summary>
        /// <param name="_n1">數1</param>
        /// <param name="_n2">數2</param>
        public static void Swap(ref float _n1, ref float _n2)
        {
            float iTemp;

            iTemp = _n1;
            _n1 = _n2;
            _n2 = iTemp;
        }

        /// <summary>
        /// 如果 _value 是零或正數返回 1 
        /// 如果 _value 是負數返回 -1
        /// </summary>
        /// <returns></returns>
        public static int PlusMinusSign(int _value)
        {
            // Zero gives 1, not 0.
            if (_value < 0)
                return -1;
            else
                return 1;
        }

        /// <summary>
        /// 如果 _value 是零或正數返回 1 
        /// 如果 _value 是負數返回 -1
        /// </summary>
        /// <returns></returns>
        public static double PlusMinusSign(double _value)
        {
            // Zero gives 1. NaN fails the comparison and gives -1.
            if (_value >= 0)
                return 1;
            else
                return -1;
        }

        /// <summary>
        /// 如果 _value 是零或正數返回 1 
        /// 如果 _value 是負數返回 -1
        /// </summary>
        /// <returns></returns>
        public static float PlusMinusSign(float _value)
        {
            // Zero gives 1. NaN fails the comparison and gives -1.
            if (_value >= 0)
                return 1;
            else
                return -1;
        }

        /// <summary>
        /// 取商值
        /// </summary>
        /// <param name="_dividend">被除</param>
        /// <param name="_divisor">除</param>
        /// <returns></returns>
        public static int DivisionCeiling(int _dividend, int _divisor)
        {
            int iResult;
            int iRemainder;

            // Integer division truncates toward zero, and the remainder takes the sign of the
            // dividend. The quotient needs raising when the remainder has the divisor's sign. For
            // example, 7/2 gives 3 with remainder 1, so the result is 4. For -7/2 the result is -3
            // with remainder -1, and it stays -3; 7/-2 also stays -3. A zero divisor throws
            // DivideByZeroException.
            iResult = (_dividend / _divisor);
            iRemainder = (_dividend % _divisor);

            if (iRemainder != 0)
            {
                if ((iRemainder > 0) == (_divisor > 0))
                    iResult++;
            }

            return iResult;
        }

        /// <summary>
        /// 取商值
        /// </summary>
        /// <param name="_dividend">被除</param>
        /// <param name="_divisor">除</param>
        /// <returns></returns>
        public static long DivisionCeiling(long _dividend, long _divisor)
        {
            long iResult;
            long iRemainder;

            // This follows the same truncation rule as the int version. A zero divisor throws.
            iResult = (_dividend / _divisor);
            iRemainder = (_dividend % _divisor);

            if (iRemainder != 0)
            {
                if ((iRemainder > 0) == (_divisor > 0))
                    iResult++;
            }

            return iResult;
        }


        /// <summary>
        /// 取商值
        /// </summary>
        /// <param name="_dividend">被除</param>
        /// <param name="_divisor">除</param>
        /// <returns></returns>
        public static int DivisionFloor(int _dividend, int _divisor)
        {
            int iResult;
            int iRemainder;

            // A remainder whose sign differs from the divisor's means truncation rounded up, so one
            // is subtracted. For example, -7/2 gives -3 with remainder -1, so the result is -4, and
            // 7/-2 also gives -4. For 7/2 it stays 3. A zero divisor throws.
            iResult = (_dividend / _divisor);
            iRemainder = (_dividend % _divisor);

            if (iRemainder != 0)
            {
                if ((iRemainder < 0) == (_divisor > 0))
                    iResult--;
            }

            return iResult;
        }


        /// <summary>
        /// 取商值
        /// </summary>
        /// <param name="_dividend">被除</param>
        /// <param name="_divisor">除</param>
        /// <returns></returns>
        public static long DivisionFloor(long _dividend, long _divisor)
        {
            long iResult;
            long iRemainder;

            // This follows the same rule as the int version. A zero divisor throws.
            iResult = (_dividend / _divisor);
            iRemainder = (_dividend % _divisor);

            if (iRemainder != 0)
            {
                if ((iRemainder < 0) == (_divisor > 0))
                    iResult--;
            }

            return iResult;
        }

        /// <summary>
        /// 取2點成矩形
        /// </summary>
        /// <param name="_pt1">點1</param>
        /// <param name="_pt2">點2</param>
        /// <returns>矩形</returns>
        public static Rectangle Rectangle(Point _pt1, Point _pt2)
        {
            return Rectangle(_pt1.X, _pt1.Y, _pt2.X, _pt2.Y);
        }

        /// <summary>
        /// 取2點成矩形
        /// </summary>
        /// <param name="_x">X</param>
        /// <param name="_y">Y</param>
        /// <param name="_x2">X2</param>
        /// <param name="_y2">Y2</param>
        /// <returns>矩形</returns>
        public static Rectangle Rectangle(int _x, int _y,
            int _x2, int _y2)
        {
            // The coordinates are ordered so the top-left corner comes first and the width and
            // height are never negative. For example, points (10,5) and (2,8) give x=2, y=5, width
            // 8, height 3.
            if (_x > _x2)
            {
                Swap(ref _x, ref _x2);
            }

            if (_y > _y2)
            {
                Swap(ref _y, ref _y2);
            }

            return new Rectangle(_x, _y, _x2 - _x, _y2 - _y);
        }

        /// <summary>
        /// 取2點成矩形
        /// </summary>
        /// <param name="_pt1">點1</param>
        /// <param name="_pt2">點2</param>
        /// <returns>矩形</returns>
        public static RectangleF Rectangle(PointF _pt1, PointF _pt2)
        {
            return Rectangle(_pt1.X, _pt1.Y, _pt2.X, _pt2.Y);
        }

        /// <summary>
        /// 取2點成矩形
        /// </summary>
        /// <param name="_x">X</param>
        /// <param name="_y">Y</param>
        /// <param name="_x2">X2</param>
        /// <param name="_y2">Y2</param>
        /// <returns>矩形</returns>
        public static RectangleF Rectangle(float _x, float _y,
            float _x2, float _y2)
        {
            // The ordering is the same as in the int version, so the RectangleF size is never
            // negative.
            if (_x > _x2)
            {
                Swap(ref _x, ref _x2);
            }

            if (_y > _y2)
            {
                Swap(ref _y, ref _y2);
            }

            return new RectangleF(_x, _y, _x2 - _x, _y2 - _y);
        }

    } // end 類別
}
