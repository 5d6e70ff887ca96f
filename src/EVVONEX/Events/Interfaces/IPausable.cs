/// <summary>
/// Pause and resume callbacks for an object that can be suspended.
/// </summary>
public interface IPausable
{
	void OnPause ();
	
	void OnResume ();
}
