/*
 * A two-state toggle: setting isPressed stores the value and recolours both labels at once, the
 * active one black and the other a faded tint.
 */
using UnityEngine;

public class CheckBoxButton : MonoBehaviour {
	
	private bool _isPressed=false;
	[HideInInspector]
	public bool isPressed
	{
		get{ return _isPressed;}
		set{
			
			_isPressed=value;
			ChangeOnOffObjects();
		}
	}

	public UILabel objectOn;
	public UILabel objectOff;
	
	void ChangeOnOffObjects()
	{
		if (isPressed==true)
		{
			objectOn.color=Color.black;
			objectOff.color=new Color(0.184313726f,0.435294119f,0.470588237f,0.6078431f);
			
		}
		else
		{
			objectOn.color=new Color(0.184313726f,0.435294119f,0.470588237f,0.6078431f);
			objectOff.color=Color.black;
		}
		
	}
}
