/*
 * Shows an error dialog with a short message, an expandable detail area and a title, and returns
 * the button the user chose through DialogResult. The detail group control reports expand or
 * collapse, and the form grows or shrinks by a fixed amount to match. It also reports the chosen
 * button, which closes the form; a Yes answer ends the whole process. Callers fill the text and
 * open the dialog in one step through ShowMsg.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Utility.Controls;

namespace Utility.Forms
{
    public partial class frmMsgInfo : Form
    {
        public frmMsgInfo()
        {
            InitializeComponent();
        }

        [Category("属性"), DefaultValue("")]
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        [Category("属性"), DefaultValue("")]
        public string Msg
        {
            get { return msg; }
            set { msg = value; }
        }

        [Category("属性"), DefaultValue("")]
        public string DetailMsg
        {
            get { return ucMsg.DetailMsg; }
            set { ucMsg.DetailMsg = value; }
        }

        string title = "";
        string msg = "";

        string defaultTitle = string.Empty;
        string defaultMsg = string.Empty;
        /// <summary>
        /// Pixel height added when the detail group expands and removed when it collapses; both
        /// branches use it, so the form returns to its first height after one expand and one
        /// collapse.
        /// </summary>
        const int expandedHeight = 80;


        private void ucMsg_GroupExpandEventHandle(object sender, Controls.GroupExpandEventArgs e)
        {
            if (e.Expanded)
            {
                this.Height = this.Height + expandedHeight;
            }
            else
            {
                this.Height = this.Height - expandedHeight;
            }
        }

        /// <summary>
        /// Copies the result from the group control before Close, so ShowDialog's caller can read
        /// it once the modal loop ends.
        /// </summary>
        private void ucMsg_DialogResultEventHandle(object sender, Controls.DialogResultEventArgs e)
        {
            this.DialogResult = e.DialogResult;
            this.Close();
            // A Yes answer terminates the process with exit code 0, so ShowDialog never returns to
            // its caller in that case.
            if (this.DialogResult == DialogResult.Yes)
            {
                try
                {

                    Environment.Exit(0);
                    GC.Collect();
                }
                catch
                {
                    GC.Collect();
                }
            }
        }

        /// <summary>
        /// All three texts are assigned on every call, but only non-empty values replace the
        /// caption and the message box, so an empty title keeps the caption loaded from resources.
        /// </summary>
        public void ShowMsg(string detailMsg, string msg = "", string title = "")
        {  
            if (this.DesignMode)
            {
                return;
            }
            this.title = title;
            this.msg = msg;
            this.DetailMsg = detailMsg;
            if (!string.IsNullOrEmpty(this.Title))
            {
                this.Text = this.Title;
            }
            if (!string.IsNullOrEmpty(this.Msg))
            {
                rtxMsg.Text = this.Msg;
            }
            // ShowDialog throws when the form is already visible, so a form that has been created
            // is hidden on its own UI thread first.
            if (this.Created)
            {
                this.Invoke(new Action(() =>
                {
                    if (this.Visible)
                    {
                        this.Visible = false;
                    }
                }));               
            }
            this.ShowDialog();
        }
    }
}
