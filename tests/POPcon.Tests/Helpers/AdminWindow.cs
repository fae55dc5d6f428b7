using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using POPconAdmin;

namespace POPcon.Tests
{
	/// <summary>
	/// The admin program's settings window, opened as its Program opens it (a dialog whose Load
	/// handler connects to the service), with its controls and handlers reached as a user
	/// reaches them.
	/// </summary>
	public class AdminWindow : IDisposable
	{
		public readonly FormConfiguration Form = new FormConfiguration();

		/// <summary>Shows the window as a dialog and runs the steps once it is shown.</summary>
		public static void Open(Action<AdminWindow> steps)
		{
			using (AdminWindow window = new AdminWindow())
			{
				Exception failure = null;
				window.Form.Shown += (s, e) =>
				{
					try { steps(window); }
					catch (Exception ex) { failure = ex; }
					if (window.Form.Visible) window.Form.Close();
				};
				window.Form.ShowDialog();
				if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
			}
		}

		public static void Pump()
		{
			for (int i = 0; i < 10; i++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		public T Get<T>(string name)
		{
			return (T)typeof(FormConfiguration).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
		}

		/// <summary>Runs a handler the way its control's event does.</summary>
		public void Click(string handler, EventArgs e = null)
		{
			typeof(FormConfiguration).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { Form, e ?? EventArgs.Empty });
			Pump();
		}

		public void Dispose()
		{
			Form.Dispose();
		}
	}
}
