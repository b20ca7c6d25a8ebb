/*
 * A WPF window for stepping through the .unp files of a chosen folder one page at a time. It draws
 * each page's strokes on grid1, shows the page's original text in textBox1 for editing, and lets
 * the user select strokes with a dragged rectangle and then drag them to a new place. Changing the
 * page by a button, by the arrow keys or through ChangeIndex first saves the current page back to
 * its own file with Check.SaveAsUnp, then loads the next one with Check.OpenUnpFile. The mouse
 * handlers share selectRegion, vector and selected: a press decides between starting a new
 * rectangle and starting a move, and the release completes whichever one was started.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using CheckOut.Properties;
using System.IO;
namespace CheckOut
{
	/// <summary>
	/// Window1.xaml 的交互逻辑
	/// </summary>
	public partial class Window1 : Window
	{
        private String[] dirs;    //所有的文件
        /// <summary>
        /// Position in dirs of the file shown in mainPage.
        /// </summary>
        private int index;
        /// <summary>
        /// Null until a folder with at least one .unp file is opened; handlers that save or draw
        /// check it first.
        /// </summary>
        private iPage mainPage;
        /// <summary>
        /// Selection rectangle in grid1 coordinates; after a completed selection Left &lt;= Right
        /// and Top &lt;= Buttom, and a move shifts all four edges along with the strokes.
        /// </summary>
        private Rect selectRegion;
        /// <summary>
        /// Holds the press position while a move is in progress and X = -1 while a new rectangle is
        /// being drawn; on release it becomes the move's displacement.
        /// </summary>
        private iPoint vector;
        /// <summary>
        /// Raised by ViewSelectedStroke and cleared by ViewPage; the press handler starts a move
        /// only while it is true.
        /// </summary>
        private bool selected;    //用于判断是否有笔画被选中
        
        public Window1()
        {
            this.InitializeComponent();
            selected = false;
            // Insert code required on object creation below this point.
            main.KeyUp += new KeyEventHandler(this.main_KeyUp);
            grid1.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(grid1_MouseLeftButtonDown);
            grid1.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(grid1_MouseLeftButtonUp);
        }

        // 选框绘画方法，以及移动

        private void grid1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mainPage != null)
            {
                Point p = e.GetPosition(grid1);
                int x = (int)p.X;
                int y = (int)p.Y;
                // moving paragraph
                if (vector.X != -1)
                {
                    vector.X = (Int16)(x - vector.X);
                    vector.Y = (Int16)(y - vector.Y);
                    // Relies on mainPage.selectedStroke having been filled by an earlier
                    // CalcSelectedStroke on this page.
                    mainPage.MoveStroke(vector);
                    selectRegion.Buttom += vector.Y;
                    selectRegion.Top += vector.Y;
                    selectRegion.Right += vector.X;
                    selectRegion.Left += vector.X;
                    this.grid1.Children.Clear();
                    this.ViewSelectedStroke(mainPage, grid1);
                }
                else
                {
                    // The release point becomes the corner opposite the one anchored at the press.
                    selectRegion.Right = x;
                    selectRegion.Buttom = y;
                    // Swapping orders the edges for any drag direction: dragging from (200, 150)
                    // to (50, 80) gives Left 50, Right 200, Top 80 and Buttom 150, which the
                    // inclusive tests in CalcSelectedStroke and in the press handler expect.
                    if (selectRegion.Right < selectRegion.Left)
                    {
                        int t = selectRegion.Right;
                        selectRegion.Right = selectRegion.Left;
                        selectRegion.Left = t;
                    }
                    if (selectRegion.Buttom < selectRegion.Top)
                    {
                        int t = selectRegion.Buttom;
                        selectRegion.Buttom = selectRegion.Top;
                        selectRegion.Top = t;
                    }
                    Check.CalcSelectedStroke(this.mainPage, this.selectRegion);
                    // The grid is cleared and fully redrawn so that it matches the page after each
                    // selection or move.
                    this.grid1.Children.Clear();
                    this.ViewSelectedStroke(mainPage, grid1);
                }
            }
        }

        private void grid1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(grid1);
            int x = (int) p.X;
            int y = (int) p.Y;
            // A move starts only when a selection is showing and the press falls inside its
            // rectangle, edges included; any other press starts a new rectangle anchored at this
            // point.
            if (selected && (x <= selectRegion.Right && x >= selectRegion.Left) && (y <= selectRegion.Buttom && y >= selectRegion.Top))
            {
                vector.X = (Int16)x;
                vector.Y = (Int16)y;
            }
            else
            {
                vector.X = -1;
                selectRegion.Left = x;
                selectRegion.Top = y;
            }
        }

        /// <summary>
        /// The arrow keys step through dirs without leaving its bounds; dirs is null until a folder
        /// is chosen, and the label in textBox2 is updated before the page changes.
        /// </summary>
        protected void main_KeyUp(object sender, KeyEventArgs e)
        {
            //页面上翻
            if (e.Key == Key.Right || e.Key == Key.Down)
            {
                if (dirs != null && this.index < dirs.Length - 1)
                {
                    this.index++;
                    textBox2.Text = "Index:" + index;
                    this.ChangeIndex();
                }
            }
            //页面下翻
            else if (e.Key == Key.Left || e.Key == Key.Up)
            {
                if (dirs != null && this.index > 0)
                {
                    this.index--;
                    textBox2.Text = "Index:" + index;
                    this.ChangeIndex();
                }
            }
        }

        // 划线方法
        protected void DrawingLine(Point startPt, Point endPt, Grid paint)
        {
            // Zero-length segments, such as those between repeated points, add no shape.
            if (startPt.X == endPt.X && endPt.Y == startPt.Y)
            {
                //unuseful data
            }
            else
            {
                LineGeometry line = new LineGeometry();
                line.StartPoint = startPt;
                line.EndPoint = endPt;
                System.Windows.Shapes.Path path = new System.Windows.Shapes.Path();
                path.Stroke = Brushes.Black;
                // Unselected ink is black at thickness 2; the overload below draws colored lines
                // at thickness 3 for selected strokes and for the selection box.
                path.StrokeThickness = 2;
                path.Data = line;
                paint.Children.Add(path);
            }
        }

        //Overloading
        protected void DrawingLine(Point startPt, Point endPt, Grid paint, Brush color)
        {
            if (startPt.X == endPt.X && endPt.Y == startPt.Y)
            {
                //unuseful data
            }
            else
            {
                LineGeometry line = new LineGeometry();
                line.StartPoint = startPt;
                line.EndPoint = endPt;
                System.Windows.Shapes.Path path = new System.Windows.Shapes.Path();
                path.Stroke = color;
                path.StrokeThickness = 3;
                path.Data = line;
                paint.Children.Add(path);
            }
        }

        //翻页
        private void ChangeIndex()
        {
            // The current page is written back to the file it came from before it is replaced, so
            // moves and text edits persist.
            Check.SaveAsUnp(this.mainPage, this.mainPage.fileName);
            this.grid1.Children.Clear();
            Check.OpenUnpFile(dirs[index], out mainPage);
            this.textBox1.Text = mainPage.originalText;
            this.ViewPage(mainPage, grid1);
        }

        /// <summary>
        /// Draws each stroke as segments between consecutive points, so a one-point stroke draws
        /// nothing. Clearing selected means a freshly drawn page cannot start a move until a new
        /// rectangle selects strokes.
        /// </summary>
        private void ViewPage(iPage page, Grid painter)
        {
            selected = false;
            for (int i = 0; i < page.strokeNum; i++)
            {
                Stroke stroke;
                page.GetStroke(i, out stroke);
                for (int j = 0; j < stroke.pointNum - 1; j++)
                {
                    Point pStart = new Point();
                    Point pEndPt = new Point();
                    iPoint point;
                    point = (iPoint)stroke.pointStroke[j];
                    pStart.X = point.X;
                    pStart.Y = point.Y;
                    point = (iPoint)stroke.pointStroke[j + 1];
                    pEndPt.X = point.X;
                    pEndPt.Y = point.Y;
                    DrawingLine(pStart, pEndPt, painter);
                }
            }
        }

        /// <summary>
        /// Draws like ViewPage but paints selected strokes red; it reads page.selectedStroke, so
        /// CalcSelectedStroke must already have run on this page. Only this method raises selected,
        /// and only for a selected stroke with at least one segment; the rectangle is then outlined
        /// in sky blue.
        /// </summary>
        private void ViewSelectedStroke(iPage page, Grid painter)
        {
            for (int i = 0; i < page.strokeNum; i++)
            {
                Stroke stroke;
                page.GetStroke(i, out stroke);
                for (int j = 0; j < stroke.pointNum - 1; j++)
                {
                    Point pStart = new Point();
                    Point pEndPt = new Point();
                    iPoint point;
                    point = (iPoint)stroke.pointStroke[j];
                    pStart.X = point.X;
                    pStart.Y = point.Y;
                    point = (iPoint)stroke.pointStroke[j + 1];
                    pEndPt.X = point.X;
                    pEndPt.Y = point.Y;
                    if (page.selectedStroke[i])
                    {
                        selected = true;
                        DrawingLine(pStart, pEndPt, painter, Brushes.Red);
                    }
                    else
                    {
                        DrawingLine(pStart, pEndPt, painter);
                    }
                }
            }
            if (selected)
            {
                // The four lines outline selectRegion from corner to corner.
                DrawingLine(new Point(selectRegion.Left, selectRegion.Top), new Point(selectRegion.Right, selectRegion.Top), painter, Brushes.SkyBlue);
                DrawingLine(new Point(selectRegion.Left, selectRegion.Top), new Point(selectRegion.Left, selectRegion.Buttom), painter, Brushes.SkyBlue);
                DrawingLine(new Point(selectRegion.Right, selectRegion.Buttom), new Point(selectRegion.Right, selectRegion.Top), painter, Brushes.SkyBlue);
                DrawingLine(new Point(selectRegion.Right, selectRegion.Buttom), new Point(selectRegion.Left, selectRegion.Buttom), painter, Brushes.SkyBlue);
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (mainPage != null)
            {
                // The page is saved before the index is read, so edits persist whichever file ends
                // up shown.
                Check.SaveAsUnp(this.mainPage, this.mainPage.fileName);
            }
            else
            {
                MessageBox.Show("Please choose the folder...");
                return;
            }

            int temp;
            try{
                // When the number is out of range or cannot be parsed, a message is shown and
                // index keeps its value; the file at that index is still reloaded from what was
                // just saved.
                temp = int.Parse(textBox2.Text);
                if (temp < 0 || temp >= dirs.Length)
                {
                    MessageBox.Show("No such file...");
                }
                else
                {
                    this.index = temp;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Please input the number...");
            }

            this.grid1.Children.Clear();
            Check.OpenUnpFile(dirs[index], out this.mainPage);
            this.textBox1.Text = mainPage.originalText;
            this.ViewPage(this.mainPage, this.grid1);
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            if (mainPage == null)
            {
                return;
            }
            // index moves first; below zero it is set back to 0 and the current page stays on
            // screen, otherwise the page at the new index is loaded.
            index--;
            // The save happens whether or not the move is possible.
            Check.SaveAsUnp(this.mainPage, this.mainPage.fileName);
            if (index < 0)
            {
                index = 0;
                MessageBox.Show("The first file...");
            }
            else
            {
                Check.SaveAsUnp(this.mainPage, this.mainPage.fileName);
                this.textBox2.Text = "Index:" + index;
                this.grid1.Children.Clear();
                Check.OpenUnpFile(dirs[index], out this.mainPage);
                this.textBox1.Text = mainPage.originalText;
                this.ViewPage(this.mainPage, this.grid1);
            }
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            if (mainPage == null)
            {
                return;
            }
            index++;
            Check.SaveAsUnp(this.mainPage, this.mainPage.fileName);
            // Past the end, index is clamped to the last file and the current page stays on
            // screen.
            if (index >= dirs.Length)
            {
                index = dirs.Length - 1;
                MessageBox.Show("The last file...");
            }
            else
            {
                Check.SaveAsUnp(this.mainPage, this.mainPage.fileName);
                this.textBox2.Text = "Index:" + index;
                this.grid1.Children.Clear();
                Check.OpenUnpFile(dirs[index], out this.mainPage);
                this.textBox1.Text = mainPage.originalText;
                this.ViewPage(this.mainPage, this.grid1);
            }
        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            // A Windows Forms FolderBrowserDialog picks the folder; the page already open is saved
            // before the file list is replaced.
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (mainPage != null)
                {
                    Check.SaveAsUnp(this.mainPage, this.mainPage.fileName);
                }
                this.textBox3.Text = dlg.SelectedPath;
                string path = dlg.SelectedPath;
                // Only .unp files directly inside the folder are listed, in the order
                // Directory.GetFiles returns them.
                this.dirs = Directory.GetFiles(path, "*.unp");
                this.index = 0;
                this.grid1.Children.Clear();
                if (dirs.Length == 0)
                {
                    // mainPage becomes null before textBox1 is cleared, so the TextChanged handler
                    // does not write empty text into a page, and the other handlers treat nothing
                    // as loaded.
                    this.mainPage = null;
                    this.textBox1.Text = "";
                    MessageBox.Show("No unp file...");
                    return;
                }
                Check.OpenUnpFile(dirs[index], out this.mainPage);
                this.textBox1.Text = mainPage.originalText;
                this.ViewPage(this.mainPage, this.grid1);
            }
        }

        /// <summary>
        /// Copies edits into the loaded page so that the next save writes them. Setting
        /// textBox1.Text while loading also raises this event and writes the loaded text back
        /// unchanged, which is why mainPage is assigned first.
        /// </summary>
        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // 刷新原始文本
            if (mainPage != null)
            {
                this.mainPage.originalText = this.textBox1.Text;
            }
        }
    }
}
