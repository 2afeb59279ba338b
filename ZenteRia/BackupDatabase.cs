/*
 * Lets the user choose a target path and then runs a database backup on a background thread,
 * reporting progress in the text box. button2_Click checks the path and asks before overwriting an
 * existing file. It then starts a worker that pauses server requests through the Main handle,
 * calls DbManagement.BackupDataBase, resumes the requests and logs each step through addString.
 * The isDoingBack flag is set on the UI thread and cleared by the worker; while it is set, a
 * second start is refused and the window cannot be closed.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using NormeTec;

namespace ZenteRia
{
    public class BackupDatabase : Form
    {

        /// <summary>
        /// Main window passed to the constructor; the worker calls its doServerBusy and
        /// doServerFree around the backup.
        /// </summary>
        Main handle ;
        private Button button1;
        private SaveFileDialog saveFileDialog1;
        private TextBox fileName;
        private RichTextBox richTextBox1;
        private Label label1;
        private Button button2;
        /// <summary>
        /// One instance is created with the form and reused for every backup started from this
        /// window.
        /// </summary>
        private DbManagement doDB = new DbManagement();
        /// <summary>
        /// True from the moment a worker is started until after its last progress line is written;
        /// read by button2_Click and the closing handler.
        /// </summary>
        private bool isDoingBack = false ;
        private System.ComponentModel.IContainer components = null;
        public BackupDatabase( Main maidHandler)
        {
            InitializeComponent();
            handle = maidHandler ;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Only OK copies the chosen path, so cancelling the dialog keeps whatever is already
            // typed in the box.
            if (saveFileDialog1.ShowDialog() == DialogResult.OK){
                fileName.Text = saveFileDialog1.FileName;
            }
        }

        delegate void addStringDelegate( string message ) ;
        /// <summary>
        /// Called from the backup thread. Invoke runs the append on the UI thread and waits for it,
        /// so progress lines appear in call order.
        /// </summary>
        private void addString(string message)
        {
            if (this.InvokeRequired) {
                this.Invoke(new addStringDelegate(addString), message);
                return;
            }
            richTextBox1.AppendText(message + Environment.NewLine);
            richTextBox1.ScrollToCaret();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // A name made only of spaces is rejected the same as an empty one, with a prompt
            // instead of a backup.
            if (!String.IsNullOrWhiteSpace(fileName.Text)) {
                
                // An existing file is overwritten only after the user confirms. Answering No
                // leaves the dialog ready for another name.
                if (File.Exists(fileName.Text))  {
                    if (MessageBox.Show(this, "是否要覆盖该文件", "确认", MessageBoxButtons.YesNo) == DialogResult.No)
                        return ;

                }
                    
                // This check comes after the overwrite prompt, so a user who has just confirmed
                // can still be turned away while a backup runs.
                if (isDoingBack) {
                    MessageBox.Show("备份中,请稍等...");
                    return ;
                }
                // The log is cleared before the flag is set, so each run shows only its own lines.
                richTextBox1.Clear();
                isDoingBack = true ;
                (new Thread(() =>{
                        addString("正在停止对控制器及客户端的服务请求...") ;
                        // Controller and client requests are paused before the backup and resumed
                        // after it, whether it succeeded or failed.
                        handle.doServerBusy(true) ;
                        addString("正在进行数据库备份...") ;
                        // Only the true or false result is used; either way the sequence below
                        // continues.
                        if (doDB.BackupDataBase(fileName.Text))
                        {
                            addString("数据库备份成功");
                        }
                        else {
                            addString("数据库备份失败");
                        }
                        addString("正在恢复对控制器及客户端的服务请求...");
                        handle.doServerFree(true) ;
                        addString("结束") ;
                        // Because addString waits on Invoke, every progress line is already shown
                        // when the flag clears and closing becomes possible.
                        isDoingBack = false; 
                    
                })).Start();
            }
            else {
                MessageBox.Show("请输入文件名");
            }
            
        }

        private void BackupDatabase_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While the worker is running, closing is refused because the thread still writes to
            // this form's controls.
            if (isDoingBack)
            {
               MessageBox.Show("备份中,请稍等...");
               e.Cancel = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls, wires both buttons and FormClosing to the handlers
        /// above, and limits the save dialog to .abk files.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupDatabase));
            this.button1 = new Button();
            this.saveFileDialog1 = new SaveFileDialog();
            this.fileName = new TextBox();
            this.richTextBox1 = new RichTextBox();
            this.label1 = new Label();
            this.button2 = new Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(28, 29);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "另存为";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.Filter = "数据文件(*.abk)|*.abk";
            // 
            // fileName
            // 
            this.fileName.Location = new System.Drawing.Point(109, 31);
            this.fileName.Name = "fileName";
            this.fileName.Size = new System.Drawing.Size(163, 20);
            this.fileName.TabIndex = 1;
            // 
            // richTextBox1
            // 
            this.richTextBox1.Location = new System.Drawing.Point(28, 139);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(244, 96);
            this.richTextBox1.TabIndex = 2;
            this.richTextBox1.Text = "";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(28, 120);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "进度：";
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(31, 76);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(72, 23);
            this.button2.TabIndex = 4;
            this.button2.Text = "开始备份";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // BackupDatabase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(289, 262);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.fileName);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BackupDatabase";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "备份数据库";
            this.FormClosing += new FormClosingEventHandler(this.BackupDatabase_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
