namespace OKSTRAWerkzeug
{
	partial class KoordinatenEingabe
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.Rechtswert = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Hochwert = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.panel2 = new System.Windows.Forms.Panel();
			this.buttonAbbrechen = new System.Windows.Forms.Button();
			this.buttonSchliessen = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.panel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.panel3);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(243, 83);
			this.panel1.TabIndex = 0;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.dataGridView1);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(243, 47);
			this.panel3.TabIndex = 1;
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToResizeColumns = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Rechtswert,
			this.Hochwert});
			this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.dataGridView1.Location = new System.Drawing.Point(0, 0);
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.dataGridView1.Size = new System.Drawing.Size(243, 47);
			this.dataGridView1.TabIndex = 0;
			// 
			// Rechtswert
			// 
			this.Rechtswert.HeaderText = "Rechtswert";
			this.Rechtswert.Name = "Rechtswert";
			this.Rechtswert.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Rechtswert.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Hochwert
			// 
			this.Hochwert.HeaderText = "Hochwert";
			this.Hochwert.Name = "Hochwert";
			this.Hochwert.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Hochwert.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.buttonAbbrechen);
			this.panel2.Controls.Add(this.buttonSchliessen);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 47);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(243, 36);
			this.panel2.TabIndex = 0;
			// 
			// buttonAbbrechen
			// 
			this.buttonAbbrechen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonAbbrechen.Location = new System.Drawing.Point(94, 5);
			this.buttonAbbrechen.Name = "buttonAbbrechen";
			this.buttonAbbrechen.Size = new System.Drawing.Size(77, 28);
			this.buttonAbbrechen.TabIndex = 1;
			this.buttonAbbrechen.Text = "Abbrechen";
			this.buttonAbbrechen.UseVisualStyleBackColor = true;
			this.buttonAbbrechen.Click += new System.EventHandler(this.BrichAb);
			// 
			// buttonSchliessen
			// 
			this.buttonSchliessen.Location = new System.Drawing.Point(5, 5);
			this.buttonSchliessen.Name = "buttonSchliessen";
			this.buttonSchliessen.Size = new System.Drawing.Size(83, 28);
			this.buttonSchliessen.TabIndex = 0;
			this.buttonSchliessen.Text = "Schliessen";
			this.buttonSchliessen.UseVisualStyleBackColor = true;
			this.buttonSchliessen.Click += new System.EventHandler(this.Schließe);
			// 
			// KoordinatenEingabe
			// 
			this.AcceptButton = this.buttonSchliessen;
			this.CancelButton = this.buttonAbbrechen;
			this.ClientSize = new System.Drawing.Size(243, 83);
			this.Controls.Add(this.panel1);
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "KoordinatenEingabe";
			this.Text = "Koordinateneingabe";
			this.panel1.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.DataGridView dataGridView1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button buttonAbbrechen;
		private System.Windows.Forms.Button buttonSchliessen;
		private System.Windows.Forms.DataGridViewTextBoxColumn Rechtswert;
		private System.Windows.Forms.DataGridViewTextBoxColumn Hochwert;
	}
}
