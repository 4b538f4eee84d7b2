namespace VideoConverterWatcherService
{
    partial class VideoConverterWatcherServiceForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.StatusStrip statusStripMain;
        private System.Windows.Forms.MenuStrip menuStripMain;
        private System.Windows.Forms.ToolStripMenuItem controlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem startToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ListView listViewWatchFolders;
        private ColumnHeader columnHeaderWatchFolder;
        private ColumnHeader columnHeaderTargetFolder;
        private ColumnHeader columnHeaderDelete;
        private ColumnHeader columnHeaderStatus;
        private ToolStripMenuItem configureToolStripMenuItem;
        private ToolStripMenuItem addToolStripMenuItem;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ContextMenuStrip contextMenuStripStatus;
        private ToolStripMenuItem videoConverterWatcherServiceToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem1;
        private ToolStripStatusLabel toolStripStatusLabelState;
        private System.Windows.Forms.Timer timerQueue;
        private NotifyIcon notifyIconTray;
        private ToolStripComboBox toolStripComboBoxRunAtStartup;
        private ContextMenuStrip contextMenuStripItem;
        private ToolStripMenuItem addToolStripMenuItem1;
        private ToolStripMenuItem editToolStripMenuItem1;
        private ToolStripMenuItem deleteToolStripMenuItem1;
        private SplitContainer splitContainerMain;
        private ListBox listBoxLog;
        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoConverterWatcherServiceForm));
            statusStripMain = new StatusStrip();
            toolStripStatusLabelState = new ToolStripStatusLabel();
            menuStripMain = new MenuStrip();
            controlToolStripMenuItem = new ToolStripMenuItem();
            startToolStripMenuItem = new ToolStripMenuItem();
            stopToolStripMenuItem = new ToolStripMenuItem();
            exitToolStripMenuItem = new ToolStripMenuItem();
            configureToolStripMenuItem = new ToolStripMenuItem();
            addToolStripMenuItem = new ToolStripMenuItem();
            editToolStripMenuItem = new ToolStripMenuItem();
            deleteToolStripMenuItem = new ToolStripMenuItem();
            toolStripComboBoxRunAtStartup = new ToolStripComboBox();
            listViewWatchFolders = new ListView();
            columnHeaderWatchFolder = new ColumnHeader();
            columnHeaderTargetFolder = new ColumnHeader();
            columnHeaderDelete = new ColumnHeader();
            columnHeaderStatus = new ColumnHeader();
            contextMenuStripItem = new ContextMenuStrip(components);
            addToolStripMenuItem1 = new ToolStripMenuItem();
            editToolStripMenuItem1 = new ToolStripMenuItem();
            deleteToolStripMenuItem1 = new ToolStripMenuItem();
            contextMenuStripStatus = new ContextMenuStrip(components);
            videoConverterWatcherServiceToolStripMenuItem = new ToolStripMenuItem();
            openToolStripMenuItem = new ToolStripMenuItem();
            exitToolStripMenuItem1 = new ToolStripMenuItem();
            timerQueue = new System.Windows.Forms.Timer(components);
            notifyIconTray = new NotifyIcon(components);
            splitContainerMain = new SplitContainer();
            listBoxLog = new ListBox();
            statusStripMain.SuspendLayout();
            menuStripMain.SuspendLayout();
            contextMenuStripItem.SuspendLayout();
            contextMenuStripStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainerMain).BeginInit();
            splitContainerMain.Panel1.SuspendLayout();
            splitContainerMain.Panel2.SuspendLayout();
            splitContainerMain.SuspendLayout();
            SuspendLayout();
            // 
            // statusStripMain
            // 
            statusStripMain.Items.AddRange(new ToolStripItem[] { toolStripStatusLabelState });
            statusStripMain.Location = new Point(0, 350);
            statusStripMain.Name = "statusStripMain";
            statusStripMain.Size = new Size(866, 22);
            statusStripMain.TabIndex = 0;
            statusStripMain.Text = "statusStrip1";
            // 
            // toolStripStatusLabelState
            // 
            toolStripStatusLabelState.Name = "toolStripStatusLabelState";
            toolStripStatusLabelState.Size = new Size(51, 17);
            toolStripStatusLabelState.Text = "Stopped";
            // 
            // menuStripMain
            // 
            menuStripMain.Items.AddRange(new ToolStripItem[] { controlToolStripMenuItem, configureToolStripMenuItem });
            menuStripMain.Location = new Point(0, 0);
            menuStripMain.Name = "menuStripMain";
            menuStripMain.Size = new Size(866, 24);
            menuStripMain.TabIndex = 1;
            menuStripMain.Text = "menuStrip1";
            // 
            // controlToolStripMenuItem
            // 
            controlToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { startToolStripMenuItem, stopToolStripMenuItem, exitToolStripMenuItem });
            controlToolStripMenuItem.Name = "controlToolStripMenuItem";
            controlToolStripMenuItem.Size = new Size(59, 20);
            controlToolStripMenuItem.Text = "&Control";
            // 
            // startToolStripMenuItem
            // 
            startToolStripMenuItem.Enabled = false;
            startToolStripMenuItem.Name = "startToolStripMenuItem";
            startToolStripMenuItem.Size = new Size(98, 22);
            startToolStripMenuItem.Text = "&Start";
            startToolStripMenuItem.Click += startToolStripMenuItem_Click;
            // 
            // stopToolStripMenuItem
            // 
            stopToolStripMenuItem.Enabled = false;
            stopToolStripMenuItem.Name = "stopToolStripMenuItem";
            stopToolStripMenuItem.Size = new Size(98, 22);
            stopToolStripMenuItem.Text = "S&top";
            stopToolStripMenuItem.Click += stopToolStripMenuItem_Click;
            // 
            // exitToolStripMenuItem
            // 
            exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            exitToolStripMenuItem.Size = new Size(98, 22);
            exitToolStripMenuItem.Text = "E&xit";
            exitToolStripMenuItem.Click += exitToolStripMenuItem_Click;
            // 
            // configureToolStripMenuItem
            // 
            configureToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { addToolStripMenuItem, editToolStripMenuItem, deleteToolStripMenuItem, toolStripComboBoxRunAtStartup });
            configureToolStripMenuItem.Name = "configureToolStripMenuItem";
            configureToolStripMenuItem.Size = new Size(72, 20);
            configureToolStripMenuItem.Text = "C&onfigure";
            // 
            // addToolStripMenuItem
            // 
            addToolStripMenuItem.Name = "addToolStripMenuItem";
            addToolStripMenuItem.Size = new Size(181, 22);
            addToolStripMenuItem.Text = "&Add";
            addToolStripMenuItem.Click += addToolStripMenuItem_Click;
            // 
            // editToolStripMenuItem
            // 
            editToolStripMenuItem.Enabled = false;
            editToolStripMenuItem.Name = "editToolStripMenuItem";
            editToolStripMenuItem.Size = new Size(181, 22);
            editToolStripMenuItem.Text = "&Edit";
            editToolStripMenuItem.Click += editToolStripMenuItem_Click;
            // 
            // deleteToolStripMenuItem
            // 
            deleteToolStripMenuItem.Enabled = false;
            deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            deleteToolStripMenuItem.Size = new Size(181, 22);
            deleteToolStripMenuItem.Text = "&Delete";
            deleteToolStripMenuItem.Click += deleteToolStripMenuItem_Click;
            // 
            // toolStripComboBoxRunAtStartup
            // 
            toolStripComboBoxRunAtStartup.DropDownStyle = ComboBoxStyle.DropDownList;
            toolStripComboBoxRunAtStartup.Items.AddRange(new object[] { "Don't start on open", "Start on open" });
            toolStripComboBoxRunAtStartup.Name = "toolStripComboBoxRunAtStartup";
            toolStripComboBoxRunAtStartup.Size = new Size(121, 23);
            toolStripComboBoxRunAtStartup.SelectedIndexChanged += toolStripComboBoxRunAtStartup_SelectedIndexChanged;
            // 
            // listViewWatchFolders
            // 
            listViewWatchFolders.Columns.AddRange(new ColumnHeader[] { columnHeaderWatchFolder, columnHeaderTargetFolder, columnHeaderDelete, columnHeaderStatus });
            listViewWatchFolders.ContextMenuStrip = contextMenuStripItem;
            listViewWatchFolders.Dock = DockStyle.Fill;
            listViewWatchFolders.FullRowSelect = true;
            listViewWatchFolders.Location = new Point(0, 0);
            listViewWatchFolders.Name = "listViewWatchFolders";
            listViewWatchFolders.ShowItemToolTips = true;
            listViewWatchFolders.Size = new Size(866, 163);
            listViewWatchFolders.TabIndex = 2;
            listViewWatchFolders.UseCompatibleStateImageBehavior = false;
            listViewWatchFolders.View = View.Details;
            listViewWatchFolders.SelectedIndexChanged += listViewWatchFolders_SelectedIndexChanged;
            listViewWatchFolders.DoubleClick += listViewWatchFolders_DoubleClick;
            // 
            // columnHeaderWatchFolder
            // 
            columnHeaderWatchFolder.Text = "Watch Folder";
            columnHeaderWatchFolder.Width = 300;
            // 
            // columnHeaderTargetFolder
            // 
            columnHeaderTargetFolder.Text = "Target Folder";
            columnHeaderTargetFolder.Width = 300;
            // 
            // columnHeaderDelete
            // 
            columnHeaderDelete.Text = "Delete";
            // 
            // columnHeaderStatus
            // 
            columnHeaderStatus.Text = "Status";
            columnHeaderStatus.Width = 150;
            // 
            // contextMenuStripItem
            // 
            contextMenuStripItem.Items.AddRange(new ToolStripItem[] { addToolStripMenuItem1, editToolStripMenuItem1, deleteToolStripMenuItem1 });
            contextMenuStripItem.Name = "contextMenuStripItem";
            contextMenuStripItem.Size = new Size(108, 70);
            contextMenuStripItem.Opening += contextMenuStripItem_Opening;
            // 
            // addToolStripMenuItem1
            // 
            addToolStripMenuItem1.Name = "addToolStripMenuItem1";
            addToolStripMenuItem1.Size = new Size(107, 22);
            addToolStripMenuItem1.Text = "&Add";
            addToolStripMenuItem1.Click += addToolStripMenuItem1_Click;
            // 
            // editToolStripMenuItem1
            // 
            editToolStripMenuItem1.Name = "editToolStripMenuItem1";
            editToolStripMenuItem1.Size = new Size(107, 22);
            editToolStripMenuItem1.Text = "&Edit";
            editToolStripMenuItem1.Click += editToolStripMenuItem1_Click;
            // 
            // deleteToolStripMenuItem1
            // 
            deleteToolStripMenuItem1.Name = "deleteToolStripMenuItem1";
            deleteToolStripMenuItem1.Size = new Size(107, 22);
            deleteToolStripMenuItem1.Text = "&Delete";
            deleteToolStripMenuItem1.Click += deleteToolStripMenuItem1_Click;
            // 
            // contextMenuStripStatus
            // 
            contextMenuStripStatus.Items.AddRange(new ToolStripItem[] { videoConverterWatcherServiceToolStripMenuItem, openToolStripMenuItem, exitToolStripMenuItem1 });
            contextMenuStripStatus.Name = "contextMenuStripStatus";
            contextMenuStripStatus.Size = new Size(247, 70);
            // 
            // videoConverterWatcherServiceToolStripMenuItem
            // 
            videoConverterWatcherServiceToolStripMenuItem.Enabled = false;
            videoConverterWatcherServiceToolStripMenuItem.Name = "videoConverterWatcherServiceToolStripMenuItem";
            videoConverterWatcherServiceToolStripMenuItem.Size = new Size(246, 22);
            videoConverterWatcherServiceToolStripMenuItem.Text = "Video Converter Watcher Service";
            // 
            // openToolStripMenuItem
            // 
            openToolStripMenuItem.Name = "openToolStripMenuItem";
            openToolStripMenuItem.Size = new Size(246, 22);
            openToolStripMenuItem.Text = "&Open";
            openToolStripMenuItem.Click += openToolStripMenuItem_Click;
            // 
            // exitToolStripMenuItem1
            // 
            exitToolStripMenuItem1.Name = "exitToolStripMenuItem1";
            exitToolStripMenuItem1.Size = new Size(246, 22);
            exitToolStripMenuItem1.Text = "&Exit";
            exitToolStripMenuItem1.Click += exitToolStripMenuItem1_Click;
            // 
            // timerQueue
            // 
            timerQueue.Interval = 2000;
            timerQueue.Tick += timerQueue_Tick;
            // 
            // notifyIconTray
            // 
            notifyIconTray.BalloonTipText = "Privifen Video Converter";
            notifyIconTray.BalloonTipTitle = "Privifen Video Converter";
            notifyIconTray.ContextMenuStrip = contextMenuStripStatus;
            notifyIconTray.Icon = (Icon)resources.GetObject("notifyIconTray.Icon");
            notifyIconTray.Text = "Privifen Video Converter";
            notifyIconTray.Visible = true;
            notifyIconTray.DoubleClick += notifyIconTray_DoubleClick;
            // 
            // splitContainerMain
            // 
            splitContainerMain.Dock = DockStyle.Fill;
            splitContainerMain.Location = new Point(0, 24);
            splitContainerMain.Name = "splitContainerMain";
            splitContainerMain.Orientation = Orientation.Horizontal;
            // 
            // splitContainerMain.Panel1
            // 
            splitContainerMain.Panel1.Controls.Add(listViewWatchFolders);
            // 
            // splitContainerMain.Panel2
            // 
            splitContainerMain.Panel2.Controls.Add(listBoxLog);
            splitContainerMain.Size = new Size(866, 326);
            splitContainerMain.SplitterDistance = 163;
            splitContainerMain.TabIndex = 3;
            // 
            // listBoxLog
            // 
            listBoxLog.Dock = DockStyle.Fill;
            listBoxLog.FormattingEnabled = true;
            listBoxLog.ItemHeight = 15;
            listBoxLog.Location = new Point(0, 0);
            listBoxLog.Name = "listBoxLog";
            listBoxLog.Size = new Size(866, 159);
            listBoxLog.TabIndex = 0;
            // 
            // VideoConverterWatcherServiceForm
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(866, 372);
            Controls.Add(splitContainerMain);
            Controls.Add(statusStripMain);
            Controls.Add(menuStripMain);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MainMenuStrip = menuStripMain;
            Name = "VideoConverterWatcherServiceForm";
            Text = "Privifen Video Converter Watcher Service";
            FormClosing += VideoConverterWatcherServiceForm_FormClosing;
            Load += VideoConverterWatcherServiceForm_Load;
            Resize += VideoConverterWatcherServiceForm_Resize;
            statusStripMain.ResumeLayout(false);
            statusStripMain.PerformLayout();
            menuStripMain.ResumeLayout(false);
            menuStripMain.PerformLayout();
            contextMenuStripItem.ResumeLayout(false);
            contextMenuStripStatus.ResumeLayout(false);
            splitContainerMain.Panel1.ResumeLayout(false);
            splitContainerMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainerMain).EndInit();
            splitContainerMain.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
