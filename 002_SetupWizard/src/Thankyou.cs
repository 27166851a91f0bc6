/*
 * Places on Global.MainPanel, starting below Top, either a thank-you message with an image for a
 * registered user or a clickable donation image that opens the configured link. The choice is made
 * once, in the constructor, from CheckRegistry.IsRegistered, and both images come from the
 * assembly's SetupWizard.SetupWizard resources.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace SetupWizard {
  public class Thankyou : IDisposable {
    #region Variable Declarations

    private bool m_disposed;
    private Label m_thankyouLabel;
    private PictureBox m_thankyouPic;
    private string m_paypalLink;
    private EventHandler Control_EventHandler;

    #endregion Variable Declarations

    #region Constructor

    // Constructor
    public Thankyou(XmlSetting setting, int Top) {
      // Read up front from the setting's "PayPal Link" option; only Control_Click uses it.
      m_paypalLink = setting.GetOption("PayPal Link").Url;
      Control_EventHandler = new EventHandler(Control_Click);

      // Resources
      ResourceManager r = new ResourceManager("SetupWizard.SetupWizard", this.GetType().Assembly);

      int screenWidth = Global.MainPanel.Width;

      // Check if registered
      if(CheckRegistry.IsRegistered()) {
        m_thankyouLabel = Controls.AddLabel("Register", setting.GetOption("Register").Description, "", 0,
          8, Top + 16, screenWidth - 41, 16, ContentAlignment.TopLeft, FontStyle.Regular, false);
        
        // The image's left edge is half the panel width minus 64, so on a 600-wide panel it starts
        // at 236, and it sits 8 pixels below the label's autosized bottom.
        m_thankyouPic = Controls.AddPictureBox(setting, null, "Thankyou", "Thankyou!", 4, screenWidth / 2 - 64,
          m_thankyouLabel.Top + m_thankyouLabel.Height + 8, 100, 97);
        m_thankyouPic.Image = (System.Drawing.Image) r.GetObject("thanks");

        Global.MainPanel.Controls.Add(m_thankyouLabel);
      }
      else {
        // Only this branch passes a click handler, so only the donation image gets the hand cursor
        // and opens the link; on a 600-wide panel its left edge is 202.
        m_thankyouPic = Controls.AddPictureBox(setting, Control_EventHandler, "Donate", "Donate via PayPal", 4,
          screenWidth / 2 - 98, Top + 47, 197, 78);
        m_thankyouPic.Image = (System.Drawing.Image) r.GetObject("paypal");
      }

      Global.MainPanel.Controls.Add(m_thankyouPic);
    }
    #endregion Constructor

    #region Event Handlers

    // Event Handlers
    void Control_Click(object sender, EventArgs e) {
      // Process.Start given a URL string hands it to the shell, which opens it with the default
      // handler.
      System.Diagnostics.Process.Start(m_paypalLink);
    }

    #endregion Event Handlers

    #region IDisposable Implementation

    // To dispose
    public void Dispose() {
      Dispose(true);

      // Unregister object for finalization.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only marks the object as disposed. The page change (XmlSectionArray.CloseSection) disposes
    /// the controls.
    /// </summary>
    private void Dispose(bool disposing) {
      // Check to see if Dispose has already been called.
      if(!m_disposed) {
        // Note disposing has been done.
        m_disposed = true;
      }
    }

    #endregion IDisposable Implementation
  }
}
