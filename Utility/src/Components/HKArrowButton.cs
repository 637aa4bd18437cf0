/*
 * A Button that flips between two states on each click and draws a direction glyph in a 12-pixel
 * strip at its right edge. The SortOrder field holds the arrow direction and also tracks the
 * expanded flag: Descending means collapsed and Ascending means expanded, and the button starts as
 * Descending. The click handler is subscribed in the constructor, so it updates the state before
 * any handler a container adds later. It then draws the glyph at once and invalidates, so OnPaint
 * redraws the glyph on top of the base button.
 */
namespace Utility.Components
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;
    using System.ComponentModel.Design;

    /// <summary>
    /// 箭头按钮
    /// </summary>
    public class HKArrowButton : System.Windows.Forms.Button
    {
        /// <summary>
        /// The glyph strip is 10 + 2 = 12 pixels wide, measured from the right edge.
        /// </summary>
        private const int _arrowWidth = 10;
        private const int _arrowSpaceXMargin = 2;

        /// <summary>
        /// Descending together with _expanded == false is the starting, collapsed pair.
        /// </summary>
        private SortOrder _sortOrder = SortOrder.Descending;
        private bool _expanded = false;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// 箭头按钮的构造函数
        /// </summary>
        public HKArrowButton()
        {
            InitializeComponent();
            this.Click += new EventHandler(MyButton_Click);
        }

        #region "属性"
        /// <summary>
        /// 箭头的方向
        /// </summary>
        protected SortOrder SortOrder
        {
            get
            {
                return _sortOrder;
            }

            set
            {
                _sortOrder = value;
            }
        }

        /// <summary>
        /// 获得扩展栏是否开启了
        /// </summary>
        public bool Expanded
        {
            // The setter changes only the flag, not SortOrder. For example, setting Expanded =
            // true while SortOrder is Descending leaves the arrow unchanged, and the next click
            // sets Ascending and leaves Expanded true.
            get
            {
                return _expanded;
            }
            set
            {
                _expanded = value;
            }
        }
        #endregion
        #region "Methods"

        /// <summary>
        /// 执行箭头按钮的单击集体功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyButton_Click(object sender, EventArgs e)
        {
            // Each click toggles both the direction and the expanded flag. A SortOrder of None,
            // which only subclasses can set, matches neither case, so clicks then change nothing.
            switch (SortOrder)
            {
                case SortOrder.Ascending:
                    SortOrder = SortOrder.Descending;
                    _expanded = false;
                    break;
                case SortOrder.Descending:
                    SortOrder = SortOrder.Ascending;
                    _expanded = true;
                    break;
            }
            Rectangle clientRect = this.ClientRectangle;
            Rectangle glyphRect = CalcSortArrowRect();
            glyphRect.X = clientRect.Right - glyphRect.Width;
            clientRect.Width -= glyphRect.Width;
            // Draws straight away through a new Graphics. Invalidate then queues a full repaint,
            // in which OnPaint draws the glyph again.
            DrawSortArrow(this.CreateGraphics(),
                glyphRect, SortOrder, true);
            this.Invalidate();
        }

        /// <summary>
        /// 根据客户端窗口的大小绘制出箭头按钮的自定义色的OnPaint方法
        /// </summary>
        /// <param name="pevent"></param>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            // The base paint runs first so the glyph is drawn over the button's background and
            // text.
            base.OnPaint(pevent);
            Rectangle clientRect = this.ClientRectangle;
            Rectangle glyphRect = CalcSortArrowRect();
            glyphRect.X = clientRect.Right - glyphRect.Width;
            clientRect.Width -= glyphRect.Width;
            DrawSortArrow(pevent.Graphics, glyphRect, SortOrder, true);
        }

        /// <summary>
        /// 计算出按钮上箭头的位置
        /// </summary>
        /// <returns>返回需要绘制的箭头的矩形</returns>
        protected Rectangle CalcSortArrowRect()
        {
            // A strip as tall as the client area, 12 pixels wide and right-aligned. The callers
            // set X to the same value again.
            Rectangle r = this.ClientRectangle;
            r.Width = _arrowWidth + _arrowSpaceXMargin;
            r.X = (this.ClientRectangle.Right - r.Width);
            return r;
        }

        /// <summary>
        /// 绘制按钮上需要显示的箭头
        /// </summary>
        /// <param name="g">箭头要绘制到的界面对象</param>
        /// <param name="drawRect">要绘制的矩形区域</param>
        /// <param name="direction">箭头指向的方向，上和下</param>
        /// <param name="enabled">表示该箭头是否有效</param>
        public void DrawSortArrow(Graphics g, Rectangle drawRect, SortOrder direction, bool enabled)
        {
            // SortOrder.None draws nothing. Otherwise a one-character Marlett glyph, chosen by
            // direction, is right-aligned and vertically centred in drawRect. enabled == false
            // uses the GrayText colour, but both callers here pass true.
            if (direction != SortOrder.None)
            {
                using (Font f = new Font("Marlett", 9))
                {
                    using (StringFormat sf = new StringFormat())
                    {
                        sf.Alignment = StringAlignment.Far;
                        sf.LineAlignment = StringAlignment.Center;
                        switch (direction)
                        {
                            case SortOrder.Ascending:
                                if (enabled)
                                    g.DrawString("t", f, SystemBrushes.ControlDarkDark, drawRect, sf);
                                else
                                    using (SolidBrush drawBrush = new SolidBrush(SystemPens.GrayText.Color))
                                    {
                                        g.DrawString("t", f, drawBrush, drawRect, sf);
                                    }
                                break;
                            case SortOrder.Descending:
                                if (enabled)
                                    g.DrawString("u", f, SystemBrushes.ControlDarkDark, drawRect, sf);
                                else
                                    using (SolidBrush drawBrush = new SolidBrush(SystemPens.GrayText.Color))
                                    {
                                        g.DrawString("u", f, drawBrush, drawRect, sf);
                                    }
                                break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 释放按钮上箭头所申请的资源
        /// </summary>
        /// <param name="disposing">表示是否可以释放的标志位</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
