using System;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    partial class DatabaseCompatibleControl
    {
        /// <summary> 
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Consente di pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">ture se le risorse gestite devono essere eliminate, false in caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione componenti

        /// <summary> 
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare 
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonNext = new DevExpress.XtraEditors.SimpleButton();
            this.lblDescripition = new DevExpress.XtraEditors.LabelControl();
            this.lblTitle = new DevExpress.XtraEditors.LabelControl();
            this.lblSolution = new DevExpress.XtraEditors.LabelControl();
            this.linkSito = new DevExpress.XtraEditors.HyperLinkEdit();
            ((System.ComponentModel.ISupportInitialize)(this.linkSito.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new System.Drawing.Point(523, 431);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(75, 23);
            this.buttonNext.TabIndex = 1;
            this.buttonNext.Text = "Avanti";
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // lblDescripition
            // 
            this.lblDescripition.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblDescripition.Appearance.ForeColor = System.Drawing.Color.Red;
            this.lblDescripition.Location = new System.Drawing.Point(337, 258);
            this.lblDescripition.Name = "lblDescripition";
            this.lblDescripition.Size = new System.Drawing.Size(261, 13);
            this.lblDescripition.TabIndex = 2;
            this.lblDescripition.Text = "Description";
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Appearance.ForeColor = System.Drawing.Color.Red;
            this.lblTitle.Location = new System.Drawing.Point(337, 240);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(261, 16);
            this.lblTitle.TabIndex = 3;
            this.lblTitle.Text = "Title";
            // 
            // lblSolution
            // 
            this.lblSolution.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblSolution.Appearance.ForeColor = System.Drawing.Color.Red;
            this.lblSolution.Location = new System.Drawing.Point(337, 301);
            this.lblSolution.Name = "lblSolution";
            this.lblSolution.Size = new System.Drawing.Size(269, 13);
            this.lblSolution.TabIndex = 4;
            this.lblSolution.Text = "Solution";
            // 
            // linkSito
            // 
            this.linkSito.EditValue = "Clicca qui per scaricare l\'aggiornamento richiesto";
            this.linkSito.Location = new System.Drawing.Point(337, 343);
            this.linkSito.Margin = new System.Windows.Forms.Padding(0);
            this.linkSito.Name = "linkSito";
            this.linkSito.Properties.LookAndFeel.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.False;
            this.linkSito.Size = new System.Drawing.Size(248, 20);
            this.linkSito.TabIndex = 5;
            this.linkSito.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(this.linkSito_OpenLink);
            // 
            // DatabaseCompatibleControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = Properties.Resources.DBCompatiblePage;
            this.Controls.Add(this.linkSito);
            this.Controls.Add(this.lblSolution);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblDescripition);
            this.Controls.Add(this.buttonNext);
            this.Name = "DatabaseCompatibleControl";
            this.Size = new System.Drawing.Size(640, 480);
            ((System.ComponentModel.ISupportInitialize)(this.linkSito.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private DevExpress.XtraEditors.SimpleButton buttonNext;
        private DevExpress.XtraEditors.LabelControl lblDescripition;
        private DevExpress.XtraEditors.LabelControl lblTitle;
        private DevExpress.XtraEditors.LabelControl lblSolution;
        private DevExpress.XtraEditors.HyperLinkEdit linkSito;

    }
}
