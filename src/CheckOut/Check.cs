/*
 * Reads and writes .unp handwriting pages encoded in GB2312 and does the geometry the window needs
 * on them. OpenUnpFile parses the header fields and the point lines between .PEN_DOWN and .PEN_UP
 * into an iPage, then shifts the strokes so the page's bounding box starts at (0, 0). CalcRect
 * finds that bounding box, and CalcSelectedStroke marks in the page's selectedStroke array the
 * strokes that lie fully inside a rectangle. SaveAsUnp writes the page back in the same line
 * layout that OpenUnpFile reads, so a page survives a save and reload.
 */
using System;
using System.Text;
using System.IO;

namespace CheckOut
{
    /// <summary>
    /// Edge coordinates of an axis-aligned box with Y growing downward; once filled by CalcRect or
    /// ordered by the window, Top and Left hold the smaller values and Buttom and Right the larger
    /// ones.
    /// </summary>
    public struct Rect
    {
        public int Top;
        public int Left;
        public int Buttom;
        public int Right;
    }

	public static class Check
	{
        // gb2312 is served by the code pages provider on .NET
        static Check()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Lines before the text header are skipped, and reading stops at the first .REFERENCE_LINE
        /// seen outside a stroke.
        /// </summary>
        public static void OpenUnpFile( string filePath, out iPage page )
        {
            StreamReader reader = new StreamReader(filePath, Encoding.GetEncoding("gb2312"));
            page = new iPage();
            page.fileName = filePath;
            string str;
            bool strokeBegin = false;
            Stroke stroke = new Stroke();
            while (true)
            {
                str = reader.ReadLine();
                // The three lines after this marker are taken by position as name, age and gender,
                // not by their keys; Substring(IndexOf(":") + 2) drops the colon and the one space
                // that SaveAsUnp writes after it.
                if (str.IndexOf(".ORIGINAL_TEXT_START:") != -1)
                {
                    page.originalText = str.Substring(str.IndexOf(":") + 2);
                    str = reader.ReadLine();
                    page.writer.FullName = str.Substring(str.IndexOf(":") + 2);
                    str = reader.ReadLine();
                    page.writer.Age = str.Substring(str.IndexOf(":") + 2);
                    str = reader.ReadLine();
                    page.writer.Gender = str.Substring(str.IndexOf(":") + 2);
                    break;    //read succesed
                }
            }
            //遍历文件
            while (true)
            {
                str = reader.ReadLine();
                // The marker tests come before the strokeBegin test, so inside a stroke only
                // .PEN_DOWN and .PEN_UP are recognized and every other line is parsed as a point.
                if (str.IndexOf(".PEN_DOWN") != -1)
                {
                    strokeBegin = true;
                    stroke = new Stroke();
                }
                else if (str.IndexOf(".PEN_UP") != -1)
                {
                    strokeBegin = false;
                    // A stroke joins the page only when its .PEN_UP is read.
                    page.Add(stroke);
                }
                else if (strokeBegin)
                {
                    iPoint tempPoint;
                    // A point line looks like "12\t34\t": X is the text before the first tab and Y
                    // the text between the first and second tab, so the trailing tab is what marks
                    // the end of Y.
                    tempPoint.X = Int16.Parse(str.Substring(0, str.IndexOf("\t")));
                    str = str.Substring(str.IndexOf("\t") + 1);
                    tempPoint.Y = Int16.Parse(str.Substring(0, str.IndexOf("\t")));
                    stroke.Add(tempPoint);
                }
                else if (str.IndexOf(".REFERENCE_LINE") != -1)
                {
                    break;
                }
            }
            reader.Close();

            //规格化unp文件
            Rect rect;
            CalcRect(page, out rect);
            iPoint vector;
            // Translating by minus the top-left corner moves the leftmost point to X 0 and the
            // topmost point to Y 0; for a box with Left 120 and Top 45, every point moves by
            // (-120, -45).
            vector.X = (Int16)(-rect.Left);
            vector.Y = (Int16)(-rect.Top);
            // On a page with no strokes the loop below runs zero times, whatever vector holds.
            if (vector.X != 0 || vector.Y != 0)
            {
                for (int i = 0; i < page.strokeNum; i++)
                {
                    page.MoveOneStroke(i, vector);
                }
            }
        }

        // calculate rect of the page
        public static void CalcRect(iPage page, out Rect rect)
        {
            // Seeded with opposite extremes so that the first point sets all four edges; a page
            // with no points leaves them at these values.
            rect.Left = Int16.MaxValue;
            rect.Top = Int16.MaxValue;
            rect.Buttom = Int16.MinValue;
            rect.Right = Int16.MinValue;
            for (int i = 0; i < page.strokeNum; i++)
            {
                Stroke stroke;
                page.GetStroke(i, out stroke);

                for (int j = 0; j < stroke.pointNum; j++)
                {
                    iPoint pt;
                    stroke.GetPoint(j, out pt);
                    if (rect.Left > pt.X) 
                        rect.Left = pt.X;
                    if (rect.Right <  pt.X)
                            rect.Right = pt.X;
                    if (rect.Top > pt.Y) 
                            rect.Top = pt.Y;
                    if (rect.Buttom < pt.Y) 
                        rect.Buttom = pt.Y;
                }
            }
        }

        public static void CalcSelectedStroke(iPage page, Rect rect)
        {
            // Reallocated on each call and sized to the current strokeNum, so entry i matches
            // stroke i of strokePage.
            page.selectedStroke = new bool[page.strokeNum];
            for (int i = 0; i < page.strokeNum; i++)
            {
                Stroke stroke;
                Boolean flag = true;
                page.selectedStroke[i] = false;
                page.GetStroke(i, out stroke);

                for (int j = 0; j < stroke.pointNum; j++)
                {
                    iPoint pt;
                    stroke.GetPoint(j, out pt);
                    // The bounds are inclusive, and a single point outside drops the whole stroke;
                    // a stroke with no points stays selected.
                    if (!(pt.X <= rect.Right && pt.X >= rect.Left && pt.Y <= rect.Buttom && pt.Y >= rect.Top))
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag)
                    page.selectedStroke[i] = true;
            }
        }

        public static void SaveAsUnp(iPage page, string fileName)
        {
            // A null or empty name writes nothing.
            if ((fileName == null) || (fileName == ""))
                return ;

            // With append set to false, any existing file is overwritten.
            StreamWriter writer = new StreamWriter(fileName, false, Encoding.GetEncoding("gb2312"));
            // unp file header
            writer.WriteLine(".ENCODING GB2312");
            writer.WriteLine(".TYPE ARTICLE");
            writer.WriteLine(".COORD X Y");
            writer.WriteLine(".ORIGINAL_TEXT_START: " + page.originalText);
            writer.WriteLine(".WRITER_NAME: " + page.writer.FullName);
            writer.WriteLine(".WRITER_AGE: " + page.writer.Age);
            writer.WriteLine(".WRITER_GENDER: " + page.writer.Gender);

            //output file
            for (int i = 0; i < page.strokeNum; i++)
            {
                Stroke stroke;
                page.GetStroke(i, out stroke);
                writer.WriteLine(".PEN_DOWN");
                for (int j = 0; j < stroke.pointNum; j++)
                {
                    iPoint point;
                    stroke.GetPoint(j, out point);
                    // The trailing tab is what OpenUnpFile needs to find the end of Y.
                    writer.WriteLine(point.X + "\t" + point.Y + "\t");
                }
                writer.WriteLine(".PEN_UP");
            }
            // This line ends OpenUnpFile's read loop.
            writer.WriteLine(".REFERENCE_LINE -1");
            writer.Close();
        }
	}
}
