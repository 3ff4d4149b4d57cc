// Stand-in for the maker's BluDev.Mvvm library, which no registry serves: only the members Do calls.
namespace BluDev.Mvvm
{
	/// <summary>
	/// A window that the Controller opens with a view model.
	/// </summary>
	public interface IView
	{
	}

	public interface IEditable
	{
		void BeginEdit();
		void EndEdit(bool revertChanges);
	}

	public interface IDeepClonable<T>
	{
		T DeepClone();
	}
}
