/*
 * Builds Windows Forms controls for the wizard pages with one shared look. Each Add method creates
 * a control with a Verdana font scaled by Settings.SetupWizard.FontSize, sets its position, size,
 * tab order and anchoring, registers a tooltip wrapped at 50 with one static ToolTip, wires the
 * caller's handler and tag, and returns the control without adding it to a parent. Most builders
 * call AutoSizeControlHeight after text and width are set, so the height the caller asks for is
 * replaced by the height the text needs. AddHr and AddTitle size themselves from
 * Global.MainPanel.Width and report their height through an out parameter so callers can stack the
 * next controls below.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SetupWizard {
  public class Controls {
    /// <summary>
    /// A single ToolTip is shared by the builders here; each SetToolTip call registers one more
    /// control with this instance instead of creating a ToolTip per control.
    /// </summary>
    private static ToolTip ControlToolTip = new ToolTip();

    #region Controls

    /// <summary>
    /// The height argument is only a starting size, because AutoSizeControlHeight replaces it with
    /// the height the text needs at the given width. anchorLeft true pins the label top-left so it
    /// keeps its width; false also anchors right so it widens with the panel.
    /// </summary>
    public static Label AddLabel(string name, string text, string tooltip, int tabindex,
      int x, int y, int width, int height, ContentAlignment align, FontStyle style, bool anchorLeft) {
      Label label = new Label();
      // SuspendLayout and ResumeLayout bracket the setters so the control lays out once at
      // ResumeLayout rather than after each property change.
      label.SuspendLayout();
      // The size is 8 points times the FontSize factor; with a factor of 1.25 the label uses 10
      // points.
      label.Font = new Font("Verdana", 8.00F * Settings.SetupWizard.FontSize, style, GraphicsUnit.Point);
      label.ForeColor = SetupWizard.Settings.SetupWizard.TextColor;
      label.Location = new Point(x, y);
      label.Name = name;
      label.Size = new Size(width, height);
      label.TabIndex = tabindex;
      label.Text = text;
      label.TextAlign = align;
      // Must come after Font, Size and Text are set, since the preferred height is measured from
      // them; a long text at a narrow width gives a taller label.
      AutoSizeControlHeight(label);
      label.Anchor = anchorLeft ? (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left) :
        (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
      ControlToolTip.SetToolTip(label, WordWrap.Wrap(tooltip, 50));
      label.ResumeLayout();

      return label;
    }

    /// <summary>
    /// The TextChanged handler receives the box as sender, and the tag set below lets it tell which
    /// setting the box belongs to. hiddenText masks the input with the system password character.
    /// </summary>
    public static TextBox AddTextBox(object tag, EventHandler evnt, string name, string text, string tooltip,
      int tabindex, int x, int y, int width, int height, bool readOnly, bool hiddenText) {
      TextBox textBox = new TextBox();
      textBox.SuspendLayout();
      textBox.Font = new Font("Verdana", 8.00F * Settings.SetupWizard.FontSize);
      textBox.HideSelection = true;
      textBox.Location = new Point(x, y);
      textBox.Name = name;
      textBox.Size = new Size(width, height);
      textBox.TabIndex = tabindex;
      textBox.Text = text;
      textBox.ReadOnly = readOnly;
      textBox.UseSystemPasswordChar = hiddenText;
      AutoSizeControlHeight(textBox);
      textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      ControlToolTip.SetToolTip(textBox, WordWrap.Wrap(tooltip, 50));
      textBox.Tag = tag;
      // Attached after Text is set, so filling in the initial text does not raise the handler.
      textBox.TextChanged += evnt;
      textBox.ResumeLayout();

      return textBox;
    }

    /// <summary>
    /// Like AddTextBox without the masking option, but the handler is attached to KeyDown, so it
    /// runs on each key press rather than on each text change.
    /// </summary>
    public static TextBox AddTextBoxKeyDown(object tag, KeyEventHandler evnt, string name, string text, string tooltip,
      int tabindex, int x, int y, int width, int height, bool readOnly) {
      TextBox textBox = new TextBox();
      textBox.SuspendLayout();
      textBox.Font = new Font("Verdana", 8.00F * Settings.SetupWizard.FontSize);
      textBox.HideSelection = true;
      textBox.Location = new Point(x, y);
      textBox.Name = name;
      textBox.Size = new Size(width, height);
      textBox.TabIndex = tabindex;
      textBox.Text = text;
      textBox.ReadOnly = readOnly;
      AutoSizeControlHeight(textBox);
      textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      ControlToolTip.SetToolTip(textBox, WordWrap.Wrap(tooltip, 50));
      textBox.Tag = tag;
      textBox.KeyDown += evnt;
      textBox.ResumeLayout();

      return textBox;
    }

    public static Button AddButton(object tag, EventHandler evnt, string name, string text, string tooltip,
      int tabindex, int x, int y, int width, int height) {
      Button button = new Button();
      button.SuspendLayout();
      button.Font = new Font("Verdana", 8.00F * Settings.SetupWizard.FontSize, FontStyle.Regular, GraphicsUnit.Point);
      button.FlatStyle = FlatStyle.System;
      button.Location = new Point(x, y);
      button.Name = name;
      button.Size = new Size(width, height);
      button.TabIndex = tabindex;
      button.Text = text;
      AutoSizeControlHeight(button);
      // Unlike the other builders, a button never ends up lower than requested: with height 30 and
      // a preferred height of 23 it stays 30, while a larger preferred height wins.
      button.Height = Math.Max(button.Height, height);
      // Anchored top-right, so the button stays at the right edge when the panel widens instead of
      // stretching.
      button.Anchor = AnchorStyles.Right | AnchorStyles.Top;
      ControlToolTip.SetToolTip(button, WordWrap.Wrap(tooltip, 50));
      button.Tag = tag;
      button.Click += evnt;
      button.ResumeLayout();

      return button;
    }

    /// <summary>
    /// Selects the item whose ToString matches str ignoring case; a null str or no match leaves
    /// SelectedIndex at -1. The loop does not stop at a match, so when several items match, the
    /// last one stays selected.
    /// </summary>
    public static void SelectComboBoxItem(ComboBox combobox, string str) {
      bool selected = false;

      if (str == null) {
        combobox.SelectedIndex = -1;
        return;
      }

      for (int x = 0; x < combobox.Items.Count; x++) {
        // Both sides are lowercased with the current culture's rules, so "NES" matches an item
        // "nes".
        if (combobox.Items[x].ToString().ToLower() == str.ToLower()) {
          combobox.SelectedIndex = x;
          selected = true;
        }
      }

      if (!selected) combobox.SelectedIndex = -1;
    }

    public static ComboBox AddComboBox(object tag, EventHandler evnt, string name, string[] list, string tooltip,
      string select, int tabindex, int x, int y, int width, int height) {
      ComboBox comboBox = new ComboBox();
      comboBox.SuspendLayout();
      comboBox.Font = new Font("Verdana", 8.00F * Settings.SetupWizard.FontSize, 
        FontStyle.Regular, GraphicsUnit.Point);
      // DropDownList lets the user pick only among the listed items; the text cannot be typed
      // freely.
      comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      comboBox.Location = new Point(x, y);
      comboBox.Name = name;
      comboBox.Size = new Size(width, height);
      comboBox.TabIndex = tabindex;
      comboBox.Text = "";
      comboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      comboBox.Items.AddRange(list);
      // Selection happens before SelectedValueChanged is attached, so the initial choice does not
      // raise the handler.
      SelectComboBoxItem(comboBox, select);
      ControlToolTip.SetToolTip(comboBox, WordWrap.Wrap(tooltip, 50));
      comboBox.Tag = tag;
      comboBox.SelectedValueChanged += evnt;
      comboBox.ResumeLayout();

      return comboBox;
    }

    /// <summary>
    /// Same as the overload above, but the preselected item is given by position instead of by
    /// text.
    /// </summary>
    public static ComboBox AddComboBox(object tag, EventHandler evnt, string name, string[] list, string tooltip,
      int select, int tabindex, int x, int y, int width, int height) {
      ComboBox comboBox = new ComboBox();
      comboBox.SuspendLayout();
      comboBox.Font = new Font("Verdana", 8.00F * Settings.SetupWizard.FontSize, 
        FontStyle.Regular, GraphicsUnit.Point);
      comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      comboBox.Location = new Point(x, y);
      comboBox.Name = name;
      comboBox.Size = new Size(width, height);
      comboBox.TabIndex = tabindex;
      comboBox.Text = "";
      comboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      comboBox.Items.AddRange(list);
      // An index of list.Length or more leaves nothing selected; with 3 items, select 5 is
      // ignored.
      if (select < list.Length) comboBox.SelectedIndex = select;
      ControlToolTip.SetToolTip(comboBox, WordWrap.Wrap(tooltip, 50));
      comboBox.Tag = tag;
      comboBox.SelectedValueChanged += evnt;
      comboBox.ResumeLayout();

      return comboBox;
    }

    /// <summary>
    /// No tooltip is set for radio buttons. Checked is assigned before CheckedChanged is attached,
    /// so the initial state does not raise the handler.
    /// </summary>
    public static RadioButton AddRadioButton(object tag, EventHandler evnt, string name, string text, 
      int tabindex, int x, int y, int width, int height, bool check) {
      RadioButton radioButton = new RadioButton();
      radioButton.SuspendLayout();
      radioButton.Font = new Font("Verdana", 8.00F * Settings.SetupWizard.FontSize, 
        FontStyle.Regular, GraphicsUnit.Point);
      radioButton.ForeColor = Settings.SetupWizard.TextColor;
      radioButton.Location = new Point(x, y);
      radioButton.Name = name;
      radioButton.Size = new Size(width, height);
      radioButton.TabIndex = tabindex;
      radioButton.Text = text;
      radioButton.Checked = check;
      AutoSizeControlHeight(radioButton);
      radioButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      radioButton.CheckedChanged += evnt;
      radioButton.Tag = tag;
      radioButton.ResumeLayout();

      return radioButton;
    }

    /// <summary>
    /// Underlined label in LinkColor; the hand cursor is set only when a click handler is given.
    /// The displayed text comes from the name argument.
    /// </summary>
    public static Label AddLink(object tag, EventHandler evnt, string name, string url, string tooltip,
      int tabindex, int x, int y, int width, int height, ContentAlignment align) {
      Label label = new Label();
      label.SuspendLayout();

      if(evnt != null) label.Cursor = Cursors.Hand;

      label.Font = new Font("Verdana", 8.00F * Settings.SetupWizard.FontSize, 
        FontStyle.Underline, GraphicsUnit.Point);
      label.Location = new Point(x, y);
      label.Name = name;
      label.Size = new Size(width, height);
      label.TabIndex = tabindex;
      label.Text = name;
      label.TextAlign = align;
      label.ForeColor = Settings.SetupWizard.LinkColor;
      AutoSizeControlHeight(label);
      label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      // Unlike the other builders, the tooltip is set as passed, without going through
      // WordWrap.Wrap.
      ControlToolTip.SetToolTip(label, tooltip);
      label.Tag = tag;
      // Adding a null delegate with += has no effect, so a link built without evnt does nothing
      // when clicked.
      label.Click += evnt;
      label.ResumeLayout();

      return label;
    }

    /// <summary>
    /// Built without an image; the caller assigns Image afterwards. StretchImage scales any image
    /// to the given size, and TabStop false keeps the box out of keyboard tab order despite its tab
    /// index.
    /// </summary>
    public static PictureBox AddPictureBox(object tag, EventHandler evnt, string name, string tooltip,
      int tabindex, int x, int y, int width, int height) {
      PictureBox picBox = new PictureBox();
      picBox.SuspendLayout();

      if(evnt != null) picBox.Cursor = Cursors.Hand;

      picBox.Location = new Point(x, y);
      picBox.Name = name;
      picBox.Size = new Size(width, height);
      picBox.SizeMode = PictureBoxSizeMode.StretchImage;
      picBox.TabIndex = tabindex;
      picBox.TabStop = false;
      picBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      ControlToolTip.SetToolTip(picBox, WordWrap.Wrap(tooltip, 50));
      picBox.Tag = tag;
      picBox.Click += evnt;
      picBox.ResumeLayout();

      return picBox;
    }

    /// <summary>
    /// Same as the overload above with the image set up front, but anchored only top-right, so it
    /// keeps its size and follows the right edge when the panel resizes.
    /// </summary>
    public static PictureBox AddPictureBox(object tag, EventHandler evnt, Image image, string name, string tooltip,
      int tabindex, int x, int y, int width, int height) {
      PictureBox picBox = new PictureBox();
      picBox.SuspendLayout();

      if(evnt != null) picBox.Cursor = Cursors.Hand;

      picBox.Location = new Point(x, y);
      picBox.Name = name;
      picBox.Image = image;
      picBox.Size = new Size(width, height);
      picBox.SizeMode = PictureBoxSizeMode.StretchImage;
      picBox.TabIndex = tabindex;
      picBox.TabStop = false;
      picBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      ControlToolTip.SetToolTip(picBox, WordWrap.Wrap(tooltip, 50));
      picBox.Tag = tag;
      picBox.Click += evnt;
      picBox.ResumeLayout();

      return picBox;
    }

    /// <summary>
    /// A 2-pixel-high label with a Fixed3D border acts as a horizontal rule spanning the panel with
    /// 8 pixels of margin each side; on a 600-wide panel it runs from x 8 to x 592. height always
    /// comes back as 2.
    /// </summary>
    public static Label AddHr(int y, out int height) {
      int screenWidth = Global.MainPanel.Width;
      Label hr = new Label();
      hr.SuspendLayout();
      hr.Location = new Point(8, y);
      hr.Size = new Size(screenWidth - 16, 2);
      // AutoSize off keeps the label at 2 pixels instead of growing to fit a font.
      hr.AutoSize = false;
      hr.BorderStyle = BorderStyle.Fixed3D;
      hr.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      hr.ResumeLayout();
      height = 2;

      return hr;
    }

    /// <summary>
    /// Stacks a bold title, a rule and an optional description downward from y and returns them in
    /// that order for the caller to add. With a title 20 high and a description 14 high, the rule
    /// sits at y+24, the description at y+30, and height returns 20 + 14 + 8 = 42.
    /// </summary>
    public static List<Control> AddTitle(int y, string title, string description, bool showHr, out int height) {
      List<Control> controls = new List<Control>();
      height = 0;
      int screenWidth = Global.MainPanel.Width;

      Label labelTitle = new Label();
      labelTitle.SuspendLayout();
      labelTitle.Font = new Font("Verdana Bold", 12.00F * Settings.SetupWizard.FontSize,
        FontStyle.Bold, GraphicsUnit.Point);
      labelTitle.ForeColor = SetupWizard.Settings.SetupWizard.TextColor;
      labelTitle.Location = new Point(8, y);
      labelTitle.Name = title;
      // The 32-pixel height is only a start; AutoSizeControlHeight below resizes it to fit the
      // title text at this width.
      labelTitle.Size = new Size(screenWidth - 41, 32);
      labelTitle.Text = title;
      labelTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      Controls.AutoSizeControlHeight(labelTitle);
      labelTitle.ResumeLayout();
      height += labelTitle.Height;
      // Leaves 4 pixels between the title and the rule.
      y += labelTitle.Height + 4;
      controls.Add(labelTitle);

      int h = 0;
      controls.Add(AddHr(y, out h));
      y += h + 4;

      // A null or empty description adds no label and nothing to height, so the list then holds
      // only the title and the rule.
      if(!string.IsNullOrEmpty(description)) {
        Label labelDesc = new Label();
        labelDesc.SuspendLayout();
        labelDesc.Font = new Font("Verdana", 8.25F * Settings.SetupWizard.FontSize, 
          FontStyle.Regular, GraphicsUnit.Point);
        labelDesc.ForeColor = SetupWizard.Settings.SetupWizard.TextColor;
        labelDesc.Location = new Point(8, y);
        labelDesc.Name = description;
        labelDesc.Size = new Size(screenWidth - 41, 24);
        labelDesc.Text = description;
        labelDesc.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        Controls.AutoSizeControlHeight(labelDesc);
        labelDesc.ResumeLayout();
        controls.Add(labelDesc);
        height += labelDesc.Height;
      }

      height += 8;

      return controls;
    }

    /// <summary>
    /// Asks for the preferred size at the current width with a zero height, then applies only the
    /// height and keeps the width, so the control grows or shrinks vertically to fit its content.
    /// </summary>
    public static void AutoSizeControlHeight(Control control) {
      Size s;
      s = control.GetPreferredSize(new Size(control.Width, 0));
      control.Height = s.Height;
    }

    /// <summary>
    /// Measures a run of charCount copies of chr; for example ('W', 10) measures "WWWWWWWWWW".
    /// </summary>
    public static Size GetDefaultTextSize(char chr, int charCount) {
      return GetDefaultTextSize(new string(chr, charCount));
    }

    /// <summary>
    /// Measures str in the base scaled Verdana font, adds 8 pixels of width and raises the height
    /// to at least 24 before rounding. A string measuring 100.4 by 13 returns 108 by 24.
    /// </summary>
    public static Size GetDefaultTextSize(string str) {
      using(Font defaultFont = new Font("Verdana", 8.00F * Settings.SetupWizard.FontSize, 
        FontStyle.Regular, GraphicsUnit.Point)) {
        // Both the font and the Graphics wrap GDI resources, so the using blocks release them
        // right after measuring.
        using(Graphics g = Global.MainForm.CreateGraphics()) {
          SizeF size = g.MeasureString(str, defaultFont);
          size.Width += 8;
          size.Height = Math.Max(size.Height, 24);
          return Size.Round(size);
        }
      }
    }

    #endregion Controls
  }
}
