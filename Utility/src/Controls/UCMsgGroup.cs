/*
 * A message user control with a Continue button, a Quit button and an arrow button that shows or
 * hides a read-only detail text box. At Load it records its designed height and shrinks to the top
 * panel. Each toggle of the arrow button then switches between the two heights and raises
 * GroupExpandEventHandle. The Continue and Quit buttons raise DialogResultEventHandle. All
 * handlers return early while there is no created parent form. The event-argument objects are
 * cached and reused, so a subscriber that keeps one sees it change on later clicks.
 */
namespace Utility.Controls
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using Utility.Components;

    public class UCMsgGroup : UserControl
    {
        /// <summary>
        /// The full designed height, captured in UCMsgGroup_Load and restored when the details are
        /// expanded.
        /// </summary>
        private int thisHeight; //本控件的Height
        private GroupExpandEventArgs groupExpandEvent;
        /// <summary>
        /// Stays in step with rtxDetailMsg only through the DetailMsg setter.
        /// </summary>
        private string detailMsg = "";
        private DialogResultEventArgs dialogResultEvent;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnContinue;
        private System.Windows.Forms.Button btnQuit;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.RichTextBox rtxDetailMsg;
        private Utility.Components.HKArrowButton btnDetail;

        /// <summary>
        /// 用户选择用户建议的按钮时的事件
        /// </summary>
        [Category("文本框事件")]
        public event GroupExpandEventArgsHandle GroupExpandEventHandle;

        /// <summary>
        /// 当前用户对话框处理后返回的结果
        /// </summary>
        [Category("文本框事件")]
        public event DialogResultEventArgsHandle DialogResultEventHandle;

        /// <summary>
        /// 初始化控件
        /// </summary>
        public UCMsgGroup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 获取或设置详细信息
        /// </summary>
        [Category("属性")]
        [DefaultValue("")]
        public string DetailMsg
        {
            get { return detailMsg; }
            set
            {
                // Stores the value and shows it at once in the detail box, which is read-only to
                // the user.
                detailMsg = value;
                rtxDetailMsg.Text = DetailMsg;
            }
        }

        /// <summary>
        /// 详情点击按钮，根据展开信息展开和隐藏详情文本框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDetail_Click(object sender, EventArgs e)
        {
            // Ignores the click until the control sits on a form whose handle has been created.
            if (this.ParentForm == null || !this.ParentForm.Created)
            {
                return;
            }

            // HKArrowButton subscribed its own click handler in its constructor, before
            // InitializeComponent added this one. Expanded therefore already holds the new state,
            // so true restores the full height and false collapses to pnlTop.
            HKArrowButton button = sender as HKArrowButton;
            if (null != button)
            {
                if (button.Expanded)
                {
                    this.Height = this.thisHeight;
                }
                else
                {
                    this.Height = this.pnlTop.Height;
                }

                // The same args instance is reused, with Expanded updated in place.
                if (this.groupExpandEvent == null)
                {
                    this.groupExpandEvent = new GroupExpandEventArgs(button.Expanded);
                }
                else
                {
                    this.groupExpandEvent.Expanded = button.Expanded;
                }

                if (this.groupExpandEvent == null)
                {
                    return;
                }

                if (this.GroupExpandEventHandle != null)
                {
                    this.GroupExpandEventHandle(sender, this.groupExpandEvent);
                }
            }
        }

        private void UCMsgGroup_Load(object sender, EventArgs e)
        {
            // For example, with a designed height of 200 and pnlTop at 40, the control starts at
            // 40 and expands back to 200.
            this.thisHeight = this.Height;
            this.Height = this.pnlTop.Height;
        }

        /// <summary>
        /// 继续按钮，取消当前的操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnContinue_Click(object sender, EventArgs e)
        {
            // The Continue button reports DialogResult.Cancel. Subscribers must read this value,
            // not the button's label.
            if (this.ParentForm == null || !this.ParentForm.Created)
            {
                return;
            }

            if (dialogResultEvent == null)
            {
                dialogResultEvent = new DialogResultEventArgs(DialogResult.Cancel);
            }
            else
            {
                dialogResultEvent.DialogResult = DialogResult.Cancel;
            }

            if (DialogResultEventHandle != null)
            {
                DialogResultEventHandle(sender, dialogResultEvent);
            }
        }

        /// <summary>
        /// 取消按钮，关闭当前窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnQuit_Click(object sender, EventArgs e)
        {
            if (this.ParentForm == null || !this.ParentForm.Created)
            {
                return;
            }

            if (this.ParentForm == null || !this.ParentForm.Created)
            {
                return;
            }

            // The Quit button reports DialogResult.Yes through the same cached args object that
            // Continue uses.
            if (dialogResultEvent == null)
            {
                dialogResultEvent = new DialogResultEventArgs(DialogResult.Yes);
            }
            else
            {
                dialogResultEvent.DialogResult = DialogResult.Yes;
            }

            if (DialogResultEventHandle != null)
            {
                DialogResultEventHandle(sender, dialogResultEvent);
            }
        }

        /// <summary>
        /// 释放控件所使用的资源
        /// </summary>
        /// <param name="disposing">是否释放托管资源</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Positions, sizes and texts come from the control's resource file. btnDetail starts with
        /// Expanded false, which matches HKArrowButton's Descending start, so the first click
        /// expands.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCMsgGroup));
            this.btnContinue = new System.Windows.Forms.Button();
            this.btnQuit = new System.Windows.Forms.Button();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.rtxDetailMsg = new System.Windows.Forms.RichTextBox();
            this.btnDetail = new Utility.Components.HKArrowButton();
            this.pnlTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnContinue
            // 
            resources.ApplyResources(this.btnContinue, "btnContinue");
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.UseVisualStyleBackColor = true;
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            // 
            // btnQuit
            // 
            resources.ApplyResources(this.btnQuit, "btnQuit");
            this.btnQuit.Name = "btnQuit";
            this.btnQuit.UseVisualStyleBackColor = true;
            this.btnQuit.Click += new System.EventHandler(this.btnQuit_Click);
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.btnDetail);
            this.pnlTop.Controls.Add(this.btnQuit);
            this.pnlTop.Controls.Add(this.btnContinue);
            resources.ApplyResources(this.pnlTop, "pnlTop");
            this.pnlTop.Name = "pnlTop";
            // 
            // rtxDetailMsg
            // 
            this.rtxDetailMsg.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.rtxDetailMsg, "rtxDetailMsg");
            this.rtxDetailMsg.Name = "rtxDetailMsg";
            this.rtxDetailMsg.ReadOnly = true;
            // 
            // btnDetail
            // 
            this.btnDetail.Expanded = false;
            resources.ApplyResources(this.btnDetail, "btnDetail");
            this.btnDetail.Name = "btnDetail";
            this.btnDetail.UseVisualStyleBackColor = true;
            this.btnDetail.Click += new System.EventHandler(this.btnDetail_Click);
            // 
            // UCMsgGroup
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rtxDetailMsg);
            this.Controls.Add(this.pnlTop);
            this.Name = "UCMsgGroup";
            this.Load += new System.EventHandler(this.UCMsgGroup_Load);
            this.pnlTop.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// 用户选择用户建议的按钮后的事件参数
    /// </summary>
    public class GroupExpandEventArgs : EventArgs
    {
        //表示是否展开面板了
        protected bool expanded;

        /// <summary>
        /// 用户点击用户建议面板时的事件参数
        /// </summary>
        /// <param name="expanded">该参数标志用户是否展开面板</param>
        public GroupExpandEventArgs(bool expanded)
        {
            // Holds the state the arrow button had after the click that raised the event.
            this.expanded = expanded;
        }

        /// <summary>
        /// 用户是否展开面板
        /// </summary>
        [DefaultValue(false)]
        public bool Expanded
        {
            get { return expanded; }
            set { expanded = value; }
        }
    }

    /// <summary>
    /// 当前用户对话框操作结果参数
    /// </summary>
    public class DialogResultEventArgs : EventArgs
    {
        /// <summary>
        /// Stays None only until the constructor assigns the passed result.
        /// </summary>
        private DialogResult _dialogResult = DialogResult.None;

        /// <summary>
        /// 当前用户对话框操作结果参数
        /// </summary>
        /// <param name="dialogResult">用户选择按钮的结果状态</param>
        public DialogResultEventArgs(DialogResult dialogResult)
        {
            this._dialogResult = dialogResult;
        }

        /// <summary>
        /// 用户关于窗体是否继续操作的回馈信息
        /// </summary>
        public DialogResult DialogResult
        {
            get { return this._dialogResult; }
            set { this._dialogResult = value; }
        }
    }

    /// <summary>
    /// 用户选择用户建议的按钮时的事件委托
    /// </summary>
    public delegate void GroupExpandEventArgsHandle(object sender, GroupExpandEventArgs e);

    /// <summary>
    /// 当前用户对话框处理后返回结果的事件委托
    /// </summary>
    public delegate void DialogResultEventArgsHandle(object sender, DialogResultEventArgs e);
}
