/*
 * A view model with no setup: InitShell does nothing.
 */
using BluDev.Mvvm;

namespace Do.ViewModel
{
	public class DummyViewModel : ViewModelBase
	{
		public override void InitShell() {}
	}
}
