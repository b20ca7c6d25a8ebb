/*
 * xUnit tests for Check and iPage: reading and rewriting page files in GB2312, bounding
 * rectangles, selecting strokes by rectangle, moving selected strokes, and undo. Each test gets
 * its own temporary directory, which Dispose deletes. WriteUnp builds page files on disk, Page
 * builds pages in memory, and Points flattens a stroke back into an x,y array that can be compared
 * with the input.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace CheckOut.Tests
{
    public class CheckTests : IDisposable
    {
        /// <summary>
        /// Taken directly from the code-pages provider, so it works even if
        /// Encoding.RegisterProvider has not been called.
        /// </summary>
        private static readonly Encoding Gb2312 = CodePagesEncodingProvider.Instance.GetEncoding("gb2312");
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own fresh directory.
        /// </summary>
        private readonly string dir = Directory.CreateTempSubdirectory("checkout").FullName;

        public void Dispose()
        {
            // Recursive, so files written by the tests are removed along with the directory.
            Directory.Delete(dir, true);
        }

        // a page file: each stroke is x,y,x,y...
        private string WriteUnp(params short[][] strokes)
        {
            StringBuilder sb = new StringBuilder();
            // Header lines come first, then one PEN_DOWN/PEN_UP block per stroke; each point line
            // is x, tab, y, tab.
            sb.Append(".ENCODING GB2312\n.TYPE ARTICLE\n.COORD X Y\n");
            sb.Append(".ORIGINAL_TEXT_START: 手写文本\n.WRITER_NAME: 张三\n.WRITER_AGE: 20\n.WRITER_GENDER: 女\n");
            foreach (short[] s in strokes)
            {
                sb.Append(".PEN_DOWN\n");
                // Reads the values in pairs; an odd-length array would throw when it reads s[j +
                // 1].
                for (int j = 0; j < s.Length; j += 2)
                    sb.Append(s[j] + "\t" + s[j + 1] + "\t\n");
                sb.Append(".PEN_UP\n");
            }
            sb.Append(".REFERENCE_LINE -1\n");
            // A GUID name lets one test write several files without collisions.
            string path = Path.Combine(dir, Guid.NewGuid() + ".unp");
            File.WriteAllText(path, sb.ToString(), Gb2312);
            return path;
        }

        private static iPage Page(params short[][] strokes)
        {
            iPage page = new iPage();
            foreach (short[] s in strokes)
            {
                Stroke stroke = new Stroke();
                // Same pairing as in WriteUnp, but no file or shift is involved, so the
                // coordinates stay exactly as given.
                for (int j = 0; j < s.Length; j += 2)
                    stroke.Add(new iPoint(s[j], s[j + 1]));
                page.Add(stroke);
            }
            return page;
        }

        private static short[] Points(iPage page, int idx)
        {
            Stroke stroke;
            page.GetStroke(idx, out stroke);
            // Two shorts per point, giving the same flat layout that the helpers take as input.
            short[] pts = new short[stroke.pointNum * 2];
            for (int j = 0; j < stroke.pointNum; j++)
            {
                iPoint pt;
                stroke.GetPoint(j, out pt);
                pts[2 * j] = pt.X;
                pts[2 * j + 1] = pt.Y;
            }
            return pts;
        }

        [Fact]
        public void OpenUnpFileReadsHeaderAndMovesPageToTopLeft()
        {
            iPage page;
            // The smallest x is 10 and the smallest y is 20, so every point is shifted by
            // (-10,-20), e.g. (50,25) becomes (40,5); the page has 2+3=5 points.
            Check.OpenUnpFile(WriteUnp(new short[] { 10, 20, 30, 40 }, new short[] { 50, 25, 60, 70, 15, 80 }), out page);
            Assert.Equal("手写文本", page.originalText);
            Assert.Equal("张三", page.writer.FullName);
            Assert.Equal("20", page.writer.Age);
            Assert.Equal("女", page.writer.Gender);
            Assert.Equal(2, page.strokeNum);
            Assert.Equal(5, page.totalPoint);
            Assert.Equal(new short[] { 0, 0, 20, 20 }, Points(page, 0));
            Assert.Equal(new short[] { 40, 5, 50, 50, 5, 60 }, Points(page, 1));

            // left already 0: the page still moves up
            Check.OpenUnpFile(WriteUnp(new short[] { 0, 50, 10, 60 }, new short[] { 20, 70, 30, 90 }), out page);
            // The smallest y is 50, so y values drop by 50 while x values stay unchanged.
            Assert.Equal(new short[] { 0, 0, 10, 10 }, Points(page, 0));
            Assert.Equal(new short[] { 20, 20, 30, 40 }, Points(page, 1));
        }

        [Fact]
        public void SaveAsUnpWritesWhatOpenUnpFileReads()
        {
            iPage page;
            Check.OpenUnpFile(WriteUnp(new short[] { 0, 0, 30, 40 }, new short[] { 5, 6, 7, 8 }), out page);
            page.originalText = "改过的文本";
            string saved = Path.Combine(dir, "saved.unp");
            Check.SaveAsUnp(page, saved);

            // The saved file must be GB2312 text containing the header line exactly as written.
            Assert.Contains(".WRITER_GENDER: 女", File.ReadAllLines(saved, Gb2312));
            iPage again;
            Check.OpenUnpFile(saved, out again);
            Assert.Equal("改过的文本", again.originalText);
            // Compared with Equals, so the writer fields must survive the round trip.
            Assert.Equal(page.writer, again.writer);
            Assert.Equal(Points(page, 0), Points(again, 0));
            Assert.Equal(Points(page, 1), Points(again, 1));

            int files = Directory.GetFiles(dir).Length;
            // An empty or null path must neither throw nor create a file, so the file count stays
            // the same.
            Check.SaveAsUnp(page, "");
            Check.SaveAsUnp(page, null);
            Assert.Equal(files, Directory.GetFiles(dir).Length);
        }

        [Fact]
        public void CalcRectBoundsAllStrokes()
        {
            Rect rect;
            // Left -4 and Bottom 50 come from the second stroke, Top 5 and Right 30 from the
            // first.
            Check.CalcRect(Page(new short[] { 10, 20, 30, 5 }, new short[] { -4, 50, 12, 9 }), out rect);
            Assert.Equal(-4, rect.Left);
            Assert.Equal(5, rect.Top);
            Assert.Equal(30, rect.Right);
            Assert.Equal(50, rect.Buttom);
        }

        [Fact]
        public void CalcSelectedStrokeTakesOnlyStrokesWhollyInside()
        {
            iPage page = Page(new short[] { 10, 10, 20, 20 }, new short[] { 15, 15, 40, 15 }, new short[] { 0, 0, 5, 5 });
            Rect rect = new Rect { Left = 10, Top = 10, Right = 30, Buttom = 30 };
            Check.CalcSelectedStroke(page, rect);
            // Edges count as inside: stroke 0 touches (10,10). Stroke 1 fails at x=40 and stroke 2
            // lies wholly outside.
            Assert.Equal(new[] { true, false, false }, page.selectedStroke);
        }

        [Fact]
        public void MoveStrokeMovesOnlySelectedStrokes()
        {
            iPage page = Page(new short[] { 10, 10, 20, 20 }, new short[] { 50, 50, 60, 60 });
            Check.CalcSelectedStroke(page, new Rect { Left = 0, Top = 0, Right = 30, Buttom = 30 });
            // Only stroke 0 lies inside 0..30, so only it is shifted by (+5,-3).
            page.MoveStroke(new iPoint(5, -3));
            Assert.Equal(new short[] { 15, 7, 25, 17 }, Points(page, 0));
            Assert.Equal(new short[] { 50, 50, 60, 60 }, Points(page, 1));
        }

        [Fact]
        public void UndoRemovesLastStroke()
        {
            iPage page = Page(new short[] { 1, 1, 2, 2, 3, 3 }, new short[] { 4, 4 });
            Stroke last;
            // The stroke that was removed comes back through out; the page's point total drops
            // from 4 to 3.
            Assert.True(page.Undo(out last));
            Assert.Equal(1, last.pointNum);
            Assert.Equal(1, page.strokeNum);
            Assert.Equal(3, page.totalPoint);
            Assert.Equal(new short[] { 1, 1, 2, 2, 3, 3 }, Points(page, 0));

            // On an empty page, Undo reports false and sets the out stroke to null.
            Assert.False(new iPage().Undo(out last));
            Assert.Null(last);
        }
    }
}
