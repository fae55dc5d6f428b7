using System;
using System.Linq;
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
			// as in the admin program, the window's thread has neither the test runner's
			// synchronization context nor the one WinForms would install
			SynchronizationContext runner = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(null);
			WindowsFormsSynchronizationContext.AutoInstall = false;
			try
			{
				Show(steps);
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(runner);
			}
		}

		static void Show(Action<AdminWindow> steps)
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

		Exception failure;
		System.Windows.Forms.Timer answering;

		/// <summary>Runs a handler the way its control's event does; an answer given before must have been used.</summary>
		public void Click(string handler, EventArgs e = null)
		{
			typeof(FormConfiguration).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { Form, e ?? EventArgs.Empty });
			Pump();
			if (answering != null)
			{
				answering.Dispose();
				answering = null;
				throw new InvalidOperationException(handler + " opened no dialog");
			}
			if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
		}

		/// <summary>Answers the dialog or message box the next Click opens, as a user would.</summary>
		public void Answer(Action<Form> answer)
		{
			answering = new System.Windows.Forms.Timer { Interval = 100 };
			answering.Tick += (s, e) =>
			{
				Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != Form && f.Visible);
				if (dialog == null) return;
				answering.Dispose();
				answering = null;
				try { answer(dialog); }
				catch (Exception ex) { failure = ex; dialog.Close(); }
			};
			answering.Start();
		}

		/// <summary>The text of a message box.</summary>
		public static string Message(Form box)
		{
			return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
		}

		/// <summary>Fills a dialog's list box, one entry a line, and presses OK.</summary>
		public static void Answer_List(Form dialog, params string[] lines)
		{
			EditDialog edit = (EditDialog)dialog;
			((TextBox)edit.Content).Text = string.Join("\r\n", lines);
			edit.OK.PerformClick();
		}

		public void Dispose()
		{
			Form.Dispose();
		}
	}
}
