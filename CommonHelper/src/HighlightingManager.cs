using System;
using System.Windows.Forms;
using System.Drawing;

namespace CommonHelper
{
    /// <summary>
    /// Draws a marker over one rectangle using SelectHandle. It keeps track of whether a marker is
    /// currently on screen, so the old one can be drawn over again when the target changes.
    /// </summary>
    public class HighlightingManager : IDisposable
    {
        /// <summary>
        /// 当前目标区域。
        /// </summary>
        System.Drawing.Rectangle _CurrentTragetRegion;
        /// <summary>
        /// 是否处于选择模式。
        /// </summary>
        bool _SelectionMode;
        /// <summary>
        /// 闪动用数。
        /// </summary>
        int flicTimes = 0;
        /// <summary>
        /// 计时器用来做闪烁。
        /// </summary>
        System.Windows.Forms.Timer wndTimer;
        /// <summary>
        /// 暂止的标志。
        /// </summary>
        bool status;

        /// <summary>
        /// Sets the highlighted rectangle.
        /// 设置突出显示的矩形。
        /// </summary>
        /// <value>Default is <see cref="Rectangle.Empty"/></value>
        public System.Drawing.Rectangle Target
        {
            set
            {
                // Setting the same rectangle again is ignored, so repeated updates don't toggle
                // the marker off.
                if (_CurrentTragetRegion == value)
                {
                    return;
                }
                // While suspended, every new target is dropped. The old marker stays exactly as it
                // was.
                if (status)
                {
                    return;
                }
                // The timer is stopped first so a tick can't draw between clearing the old
                // rectangle and showing the new one.
                wndTimer.Enabled = false;
                //重置旧目标
                if (_CurrentTragetRegion != Rectangle.Empty)
                {
                    // The old rectangle is drawn over again only when a marker should currently be
                    // visible: always in selection mode, and in flashing mode when flicTimes is
                    // odd.
                    if (SelectionMode || flicTimes % 2 != 0)
                    {
                        GdiHelper.DrawRegion(_CurrentTragetRegion, SelectHandle);
                    }
                }
                _CurrentTragetRegion = value;
                // An empty target leaves nothing drawn and the timer stopped.
                if (value == Rectangle.Empty)
                {
                    return;
                }
                // Selection mode draws once with no timer, so the marker stays steady.
                if (SelectionMode)
                {
                    GdiHelper.DrawRegion(_CurrentTragetRegion, SelectHandle);
                    return;
                }
                GdiHelper.DrawRegion(_CurrentTragetRegion, SelectHandle);
                // flicTimes = 1 records that one draw is on screen. The timer then keeps redrawing
                // every tick, counting each draw.
                flicTimes = 1;
                wndTimer.Enabled = true;
            }
        }
        /// <summary>
        /// Gets or sets the mode of selection. In other words, the highlighted rectangle can be flic.
        /// 获取或设置选择模式。换句话说，突出显示的矩形可以闪烁。
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the highlighted rectangle can be flic; otherwise, <c>false</c>.
        /// </value>
        public bool SelectionMode
        {
            get
            {
                return _SelectionMode;
            }
            set
            {
                if (_SelectionMode != value)
                {
                    // Changing mode clears the current marker under the old mode, which knows
                    // whether it is on the screen, so the new mode starts with nothing drawn.
                    Target = Rectangle.Empty;
                    _SelectionMode = value;
                } 
            }
        }


        public IntPtr SelectHandle
        {
            get;
            set;
        }
        #region constructor


        /// <summary>
        /// Initializes a new instance of the <see cref="HighlightingManager"/> class.
        /// 构造函数
        /// </summary>
        public HighlightingManager()
        {
            _CurrentTragetRegion = Rectangle.Empty;
            SelectHandle = IntPtr.Zero;

            wndTimer = new System.Windows.Forms.Timer();
            // The marker is redrawn every 300 ms while a flashing target is set.
            wndTimer.Interval = 300;
            wndTimer.Tick += new EventHandler(wndTimer_Tick);
        }

        #endregion

        /// <summary>
        /// 停止
        /// </summary>
        public void Suspend()
        {
            status = true;
            
        }

        public void IsContinueHight(bool enbale)
        {
            // Starts or stops the flashing; the target is kept either way.
            wndTimer.Enabled = enbale;
            
        }
        /// <summary>
        /// 继续
        /// </summary>
        public void Resume()
        {
            status = false;
        }

        #region IDisposable 成员

        public void Dispose()
        {
            if (wndTimer != null)
            {
                wndTimer.Dispose();
            }

            // There is no finalizer here, so this call only matters for derived types.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Private  Functions

        /// <summary>
        /// This runs on the UI thread, like any Windows Forms timer. An empty target stops the
        /// timer instead of drawing.
        /// </summary>
        void wndTimer_Tick(object sender, EventArgs e)
        {
            if (_CurrentTragetRegion!=Rectangle.Empty)
            {
                GdiHelper.DrawRegion(_CurrentTragetRegion, SelectHandle);
                // Keeps flicTimes odd while a marker is on the screen.
                flicTimes++;
            }
            else
	        {
                wndTimer.Enabled = false;
	        }
        }
        #endregion
    }
}
