/*
 * Holds the in-memory form of a handwriting page. iPoint is a 16-bit coordinate pair, Stroke an
 * ordered list of points from one pen-down to the next pen-up, Writer three header strings, and
 * iPage the page's text, writer, file name and ordered strokes. Stroke and iPage keep their count
 * fields in step with their ArrayLists through Add and Undo. Moves replace a stroke with a
 * translated copy at the same index, so stroke order and the parallel selectedStroke array stay
 * aligned.
 */
using System;
using System.Collections;
using System.Linq;


namespace CheckOut
{
    /************* Structure ***********/
    // iPoint
    public struct iPoint
    {
        public Int16 X;
        public Int16 Y;

        public iPoint(Int16 p1, Int16 p2)
        {
            X = p1;
            Y = p2;
        }
    }

    
    // Stroke
    public class Stroke
    {
        /// <summary>
        /// Counts the points added through Add; callers use it as the loop bound instead of
        /// pointStroke.Count.
        /// </summary>
        public int pointNum;
        /// <summary>
        /// Holds boxed iPoint values, so readers cast them back with (iPoint).
        /// </summary>
        public ArrayList pointStroke = new ArrayList();

        public Stroke()
        {
            pointNum = 0;
        }

        // add a point
        public void Add(iPoint point)
        {
            pointNum += 1;
            pointStroke.Add(point);
        }

        // Get Point
        public bool GetPoint(int index, out iPoint ipoint)
        {
            if (index > pointStroke.Count)
            {
                ipoint.X = 0;
                ipoint.Y = 0;
                return false;
            }
            else
            {
                ipoint = (iPoint) pointStroke[index];
                return true;
            }
        }
    }

    // Writer
    public struct Writer
    {
        public string FullName;
        public string Age;
        public string Gender;
    }

    public class iPage
    {
        public string originalText;
        public int strokeNum;
        /// <summary>
        /// Sum of each stroke's pointNum at the time it was added, reduced again by Undo.
        /// </summary>
        public int totalPoint;
        public Writer writer;
        public string fileName;
        /// <summary>
        /// Parallel to strokePage and filled by Check.CalcSelectedStroke; it is null until that
        /// runs.
        /// </summary>
        public bool[] selectedStroke;
        public ArrayList strokePage = new ArrayList();

        public iPage()
        {
            strokeNum = 0;
            totalPoint = 0;
        }

        public void Add(Stroke stroke)
        {
            strokeNum++;
            this.strokePage.Add(stroke);
            totalPoint += stroke.pointNum;
        }

        // 移动选中的笔划

        public void MoveStroke(iPoint vector)
        {
            // Requires selectedStroke to have an entry for every stroke index.
            for (int i = 0; i < strokePage.Count; i++)
            {
                if (selectedStroke[i])
                {
                    // A new Stroke is built from the shifted points and put at the same index,
                    // which keeps the order and the selection array aligned; the point count does
                    // not change, so totalPoint stays correct.
                    Stroke t = new Stroke();
                    Stroke k = (Stroke)this.strokePage[i];

                    for (int j = 0; j < k.pointNum; j++)
                    {
                        iPoint p;
                        k.GetPoint(j, out p);
                        p.X += vector.X;
                        p.Y += vector.Y;
                        t.Add(p);
                    }

                    this.strokePage.RemoveAt(i);
                    this.strokePage.Insert(i, t);
                }
            }
        }

        // 移动某一笔划

        public void MoveOneStroke( int idx, iPoint vector)
        {
            // Same translation as MoveStroke but for one index regardless of selection;
            // OpenUnpFile uses it to normalize a page.
            Stroke t = new Stroke();
            Stroke k = (Stroke)this.strokePage[idx];
            for (int j = 0; j < k.pointNum; j++)
            {
                iPoint p;
                k.GetPoint(j, out p);
                p.X += vector.X;
                p.Y += vector.Y;
                t.Add(p);
            }

            this.strokePage.RemoveAt(idx);
            this.strokePage.Insert(idx, t);
        }
        
        // undo last stroke
        public Boolean Undo(out Stroke lastStroke)
        {
            lastStroke = null;
            // On an empty page nothing changes and lastStroke stays null.
            if (strokeNum == 0)
                return false;

            strokeNum--;
            lastStroke = (Stroke)strokePage[strokePage.Count - 1];
            strokePage.RemoveAt(strokePage.Count - 1);
            totalPoint -= lastStroke.pointNum;
            return true;
        }

        // Get stroke of the page
        public bool GetStroke(int index, out Stroke stroke)
        {
            if (index > strokePage.Count)
            {
                stroke = null;
                return false;
            }
            else
            {
                stroke = (Stroke)strokePage[index];
                return true;
            }
        }
    }
}
