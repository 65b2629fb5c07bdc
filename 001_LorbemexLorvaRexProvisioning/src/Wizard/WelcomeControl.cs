/*
 * Builds the first wizard screen as a 640x480 DevExpress user control over a background image,
 * with an introductory label, three bold blue titled list entries and a next button. The
 * constructor lays out the designer controls, which carry the placeholder text "Blank", then
 * replaces every label text with resource strings. Clicking the button only raises NextClick,
 * leaving the hosting code to decide what comes next.
 */
using System;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using Lorbemex.LorvaRex.Provisioning.Properties;

namespace Lorbemex.LorvaRex.Provisioning.Wizard
{
    public class WelcomeControl : DevExpress.XtraEditors.XtraUserControl
    {
        public WelcomeControl()
            : base()
        {
            // Must run first: the labels assigned below are created here and would still be null
            // before it.
            InitializeComponent();
            this.labelWelcomeText1.Text = Resources.WizardWelcomeText1;
            this.labelWelcomeTextTitleList1.Text = Resources.WizardWelcomeTitleList1;
            this.labelWelcomeTextList1.Text = Resources.WizardWelcomeTextList1;
            this.labelWelcomeTextTitleList2.Text = Resources.WizardWelcomeTitleList2;
            this.labelWelcomeTextList2.Text = Resources.WizardWelcomeTextList2;
            this.labelWelcomeTextTitleList3.Text = Resources.WizardWelcomeTitleList3;
            this.labelWelcomeTextList3.Text = Resources.WizardWelcomeTextList3;
        }

        public event EventHandler NextClick;

        protected virtual void OnNextClick(EventArgs args)
        {
            // Copying the delegate to a local means a handler unsubscribing between the null check
            // and the call cannot cause a null invocation.
            EventHandler handler = this.NextClick;
            if (handler != null) handler(this, args);
        }

        private void buttonWelcomeNext_Click(object sender, EventArgs e)
        {
            this.OnNextClick(EventArgs.Empty);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Stays null unless designer components are added, which is why Dispose checks it before
        /// disposing.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        // Required designer variable.

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelWelcomeTextList3 = new DevExpress.XtraEditors.LabelControl();
            this.labelWelcomeTextList2 = new DevExpress.XtraEditors.LabelControl();
            this.labelWelcomeTextList1 = new DevExpress.XtraEditors.LabelControl();
            this.labelWelcomeTextTitleList3 = new DevExpress.XtraEditors.LabelControl();
            this.labelWelcomeTextTitleList2 = new DevExpress.XtraEditors.LabelControl();
            this.labelWelcomeTextTitleList1 = new DevExpress.XtraEditors.LabelControl();
            this.labelWelcomeText1 = new DevExpress.XtraEditors.LabelControl();
            this.buttonWelcomeNext = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // labelWelcomeTextList3
            // 
            this.labelWelcomeTextList3.Appearance.BackColor = Color.Transparent;
            this.labelWelcomeTextList3.Appearance.Options.UseBackColor = true;
            this.labelWelcomeTextList3.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.labelWelcomeTextList3.Location = new System.Drawing.Point(267, 377);
            this.labelWelcomeTextList3.Name = "labelWelcomeTextList3";
            this.labelWelcomeTextList3.Size = new System.Drawing.Size(352, 13);
            this.labelWelcomeTextList3.TabIndex = 15;
            this.labelWelcomeTextList3.Text = "Blank";
            // 
            // labelWelcomeTextList2
            // 
            this.labelWelcomeTextList2.Appearance.BackColor = Color.Transparent;
            this.labelWelcomeTextList2.Appearance.Options.UseBackColor = true;
            this.labelWelcomeTextList2.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.labelWelcomeTextList2.Location = new System.Drawing.Point(267, 328);
            this.labelWelcomeTextList2.Name = "labelWelcomeTextList2";
            this.labelWelcomeTextList2.Size = new System.Drawing.Size(352, 13);
            this.labelWelcomeTextList2.TabIndex = 14;
            this.labelWelcomeTextList2.Text = "Blank";
            // 
            // labelWelcomeTextList1
            // 
            this.labelWelcomeTextList1.Appearance.BackColor = Color.Transparent;
            this.labelWelcomeTextList1.Appearance.Options.UseBackColor = true;
            this.labelWelcomeTextList1.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.labelWelcomeTextList1.Location = new System.Drawing.Point(267, 262);
            this.labelWelcomeTextList1.Name = "labelWelcomeTextList1";
            this.labelWelcomeTextList1.Size = new System.Drawing.Size(370, 13);
            this.labelWelcomeTextList1.TabIndex = 13;
            this.labelWelcomeTextList1.Text = "Blank";
            // 
            // labelWelcomeTextTitleList3
            // 
            this.labelWelcomeTextTitleList3.Appearance.BackColor = Color.Transparent;
            this.labelWelcomeTextTitleList3.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelWelcomeTextTitleList3.Appearance.ForeColor = Color.RoyalBlue;
            this.labelWelcomeTextTitleList3.Appearance.Options.UseBackColor = true;
            this.labelWelcomeTextTitleList3.Appearance.Options.UseFont = true;
            this.labelWelcomeTextTitleList3.Appearance.Options.UseForeColor = true;
            this.labelWelcomeTextTitleList3.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.labelWelcomeTextTitleList3.Location = new System.Drawing.Point(267, 364);
            this.labelWelcomeTextTitleList3.Name = "labelWelcomeTextTitleList3";
            this.labelWelcomeTextTitleList3.Size = new System.Drawing.Size(352, 13);
            this.labelWelcomeTextTitleList3.TabIndex = 12;
            this.labelWelcomeTextTitleList3.Text = "Blank";
            // 
            // labelWelcomeTextTitleList2
            // 
            this.labelWelcomeTextTitleList2.Appearance.BackColor = Color.Transparent;
            this.labelWelcomeTextTitleList2.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelWelcomeTextTitleList2.Appearance.ForeColor = Color.RoyalBlue;
            this.labelWelcomeTextTitleList2.Appearance.Options.UseBackColor = true;
            this.labelWelcomeTextTitleList2.Appearance.Options.UseFont = true;
            this.labelWelcomeTextTitleList2.Appearance.Options.UseForeColor = true;
            this.labelWelcomeTextTitleList2.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.labelWelcomeTextTitleList2.Location = new System.Drawing.Point(267, 315);
            this.labelWelcomeTextTitleList2.Name = "labelWelcomeTextTitleList2";
            this.labelWelcomeTextTitleList2.Size = new System.Drawing.Size(352, 13);
            this.labelWelcomeTextTitleList2.TabIndex = 11;
            this.labelWelcomeTextTitleList2.Text = "Blank";
            // 
            // labelWelcomeTextTitleList1
            // 
            this.labelWelcomeTextTitleList1.Appearance.BackColor = Color.Transparent;
            this.labelWelcomeTextTitleList1.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelWelcomeTextTitleList1.Appearance.ForeColor = Color.RoyalBlue;
            this.labelWelcomeTextTitleList1.Appearance.Options.UseBackColor = true;
            this.labelWelcomeTextTitleList1.Appearance.Options.UseFont = true;
            this.labelWelcomeTextTitleList1.Appearance.Options.UseForeColor = true;
            this.labelWelcomeTextTitleList1.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.labelWelcomeTextTitleList1.Location = new System.Drawing.Point(267, 249);
            this.labelWelcomeTextTitleList1.Name = "labelWelcomeTextTitleList1";
            this.labelWelcomeTextTitleList1.Size = new System.Drawing.Size(383, 13);
            this.labelWelcomeTextTitleList1.TabIndex = 10;
            this.labelWelcomeTextTitleList1.Text = "Blank";
            // 
            // labelWelcomeText1
            // 
            this.labelWelcomeText1.Appearance.BackColor = Color.Transparent;
            this.labelWelcomeText1.Appearance.Options.UseBackColor = true;
            this.labelWelcomeText1.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.labelWelcomeText1.Location = new System.Drawing.Point(264, 165);
            this.labelWelcomeText1.Name = "labelWelcomeText1";
            this.labelWelcomeText1.Size = new System.Drawing.Size(355, 13);
            this.labelWelcomeText1.TabIndex = 9;
            this.labelWelcomeText1.Text = "Blank";
            // 
            // buttonWelcomeNext
            // 
            this.buttonWelcomeNext.Location = new System.Drawing.Point(523, 431);
            this.buttonWelcomeNext.Name = "buttonWelcomeNext";
            this.buttonWelcomeNext.Size = new System.Drawing.Size(75, 23);
            this.buttonWelcomeNext.TabIndex = 8;
            this.buttonWelcomeNext.Text = "&Avanti";
            this.buttonWelcomeNext.Click += new System.EventHandler(this.buttonWelcomeNext_Click);

            // 
            // WelcomeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = Resources.WelcomePage;
            this.Controls.Add(this.labelWelcomeTextList3);
            this.Controls.Add(this.labelWelcomeTextList2);
            this.Controls.Add(this.labelWelcomeTextList1);
            this.Controls.Add(this.labelWelcomeTextTitleList3);
            this.Controls.Add(this.labelWelcomeTextTitleList2);
            this.Controls.Add(this.labelWelcomeTextTitleList1);
            this.Controls.Add(this.labelWelcomeText1);
            this.Controls.Add(this.buttonWelcomeNext);

            this.Name = "WelcomeControl";
            this.Size = new System.Drawing.Size(640, 480);
            this.ResumeLayout(false);
        }

        private DevExpress.XtraEditors.LabelControl labelWelcomeTextList3;
        private DevExpress.XtraEditors.LabelControl labelWelcomeTextList2;
        private DevExpress.XtraEditors.LabelControl labelWelcomeTextList1;
        private DevExpress.XtraEditors.LabelControl labelWelcomeTextTitleList3;
        private DevExpress.XtraEditors.LabelControl labelWelcomeTextTitleList2;
        private DevExpress.XtraEditors.LabelControl labelWelcomeTextTitleList1;
        private DevExpress.XtraEditors.LabelControl labelWelcomeText1;
        private DevExpress.XtraEditors.SimpleButton buttonWelcomeNext;
        #endregion
    }
}
