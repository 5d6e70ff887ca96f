/// <summary>
/// A button that switches on and off each time it fires; its observers read m_ButtonOn.
/// </summary>
public class UIToggleButton : UIButton
{
	public bool m_ButtonOn = false;

	public void SetButtonOn(bool isOn)
	{
		m_ButtonOn = isOn;
	}

	public override void OnButtonFire()
	{
		m_ButtonOn = !m_ButtonOn;

		base.OnButtonFire();
	}
}
