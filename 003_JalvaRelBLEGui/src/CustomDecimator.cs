/*
 * Thins a screen-space polyline by collapsing each run of consecutive points that round to the
 * same X into at most four points: first, minimum, maximum and last Y. The order of those points
 * keeps the column's visible vertical extent. Decimate does the grouping through AddPoints, then
 * CheckPoints appends the result to output. Along the way, each point with negative Y is swapped
 * for a point on Y=0, interpolated with a neighbour by GetX. Output is only appended to, and null
 * or empty input leaves it untouched.
 */
using OxyPlot;
using System;
using System.Collections.Generic;

namespace JalvaRel.BLE.Gui
{
    public class CustomDecimator
    {
        public static void Decimate(List<ScreenPoint> input, List<ScreenPoint> output)
        {
            if (input == null || input.Count == 0)
            {
                return;
            }

            var tempList = new List<ScreenPoint>();
            var currentPoint = input[0];
            var previousX = Math.Round(currentPoint.X);
            var minimumY = Math.Round(currentPoint.Y);
            var maximumY = minimumY;
            double firstY = minimumY;
            double lastY =  minimumY;
            for (int i = 1; i < input.Count; i++)
            {
                currentPoint = input[i];
                var x = Math.Round(currentPoint.X);
                var y = Math.Round(currentPoint.Y);
                // Math.Round rounds midpoints to even, so X values 2.5 and 3.4 both fall in column
                // 2 and 3.
                if (x != previousX)
                {
                    AddPoints(tempList, previousX, firstY, lastY, minimumY, maximumY);
                    minimumY = maximumY = lastY = firstY = y;
                    previousX = x;
                    continue;
                }
                if (y < minimumY)
                {
                    minimumY = y;
                }
                if (y > maximumY)
                {
                    maximumY = y;
                }

                lastY = y;
            }
            // For the final column, the tracked last Y is replaced by the extreme opposite the
            // first. With first 5, min 5, max 9 and tracked last 7, last becomes 9, so AddPoints
            // emits only (x,5) and (x,9).
            lastY = firstY == minimumY ? maximumY : minimumY;
            AddPoints(tempList, previousX, firstY, lastY, minimumY, maximumY);
            CheckPoints(tempList, output);
        }

        private static void CheckPoints(List<ScreenPoint> input, List<ScreenPoint> output)
        {
            ScreenPoint current;
            ScreenPoint next = default;
            ScreenPoint previous = default;
            double x = 0;
            if(input.Count == 0)
            {
                return;
            }
            Boolean prevIsNull = false;
            for (int i=0; i< input.Count;i++)
            {
                current = input[i];
                // Non-negative points pass through unchanged. A negative point becomes a zero-Y
                // point, unless it is the final input point, which is dropped.
                if (current.Y >= 0)
                {
                    output.Add(current);
                    previous = current;
                    prevIsNull = false;
                }
                else
                {
                    if(i >= input.Count - 1)
                    {
                        break;
                    }
                    // With no usable previous point, the crossing is taken towards the next point
                    // with Y above zero. If there is none, the last input point is used.
                    if (prevIsNull || i == 0)
                    {
                        for (var j = i + 1; j<input.Count;j++)
                        {
                            next = input[j];
                            if (next.Y > 0)
                            {
                                break;
                            }
                        }
                        x = GetX(0, current.X, current.Y, next.X, next.Y);
                        output.Add(new ScreenPoint(x, 0));
                    }
                    else
                    {
                        // The previous point is non-negative here, so the segment from it to the
                        // current point crosses Y=0.
                        x = GetX(0, previous.X, previous.Y, current.X, current.Y);
                        output.Add(new ScreenPoint(x, 0));
                    }
                    prevIsNull = true;
                }
            }
        }

        /// <summary>
        /// Linear interpolation for the X at height y. With y=0, (10,-4) and (12,4), this gives
        /// 4/8*2+10 = 11.
        /// </summary>
        private static double GetX(double y, double x1, double y1, double x2, double y2)
        {
            return ((y - y1) / (y2 - y1)) * (x2 - x1) + x1;
        }

        /// <summary>
        /// First is always emitted. Then come the extremes not yet covered, then last unless it
        /// repeats the point before it. For example, first 5, min 2, max 9 and last 7 give
        /// (x,5),(x,2),(x,9),(x,7).
        /// </summary>
        private static void AddPoints(List<ScreenPoint> result, double x, double firstY, double lastY, double minY, double maxY)
        {
            result.Add(new ScreenPoint(x, firstY));
            if (firstY == minY)
            {
                if (minY != maxY)
                {
                    result.Add(new ScreenPoint(x, maxY));
                }
                if (maxY != lastY)
                {
                    result.Add(new ScreenPoint(x, lastY));
                }
                return;
            }

            if (firstY == maxY)
            {
                if (maxY != minY)
                {
                    result.Add(new ScreenPoint(x, minY));
                }
                if (minY != lastY)
                {
                    result.Add(new ScreenPoint(x, lastY));
                }
                return;
            }

            if (lastY == minY)
            {
                if (minY != maxY)
                {
                    result.Add(new ScreenPoint(x, maxY));
                }
            }
            else if (lastY == maxY)
            {
                if (maxY != minY)
                {
                    result.Add(new ScreenPoint(x, minY));
                }
            }
            else
            {
                result.Add(new ScreenPoint(x, minY));
                result.Add(new ScreenPoint(x, maxY));
            }

            result.Add(new ScreenPoint(x, lastY));
        }
    }
}
