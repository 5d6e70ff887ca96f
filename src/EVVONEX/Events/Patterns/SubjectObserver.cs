/// <summary>
/// A subject that is also the observer of other subjects.
/// </summary>
public class SubjectObserver : Subject, IObserver
{
	public virtual void OnNotify(ISubject aSubject, System.Object aArgs)
	{
	}

	protected virtual void Start()
	{
	}
}
