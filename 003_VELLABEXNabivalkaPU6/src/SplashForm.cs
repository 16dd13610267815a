/*
 * Shows an UpdateProgressForm on a separate background STA thread with its own message loop, so
 * the form keeps painting while the caller's thread is busy. CloseForm waits until the form is shown,
 * then closes it through Invoke on that form's thread.
 */
using System.Threading;
using System.Windows.Forms;
using VELLABEX.Nabivalka.PU6.Forms;

namespace VELLABEX.Nabivalka.PU6
{
  public class SplashForm
  {
    private delegate void CloseDelegate();
    private string _splashScreenText;
    private UpdateProgressForm _splashForm;
    private readonly ManualResetEvent _shown = new ManualResetEvent(false);

    public void ShowSplashScreen(string text)
    {
      _splashScreenText = text;
      // If a form is already shown, only the stored text changes; the visible form keeps its
      // original text.
      if (_splashForm != null)
        return;
      var thread = new Thread(ShowForm);
      thread.IsBackground = true;
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
    }

    private void ShowForm()
    {
      _splashForm = new UpdateProgressForm(_splashScreenText);
      _splashForm.Shown += (sender, e) => _shown.Set();
      Application.Run(_splashForm);
    }

    public void CloseForm()
    {
      _shown.WaitOne();
      _splashForm.Invoke(new CloseDelegate(CloseFormInternal));
    }


    private void CloseFormInternal()
    {
      _splashForm.Close();
      _splashForm = null;
    }
  }
}
