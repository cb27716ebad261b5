using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared on/off state of the animated buttons and items. The text colours are indices into
/// Colors.COLOR_DEFINITIONS, whose channels run 0-255.
/// </summary>
public abstract class AnimationScriptBase : MonoBehaviour {

    public Text textComponent;
    public bool changeTextColor;
    public int onTextColor;
    public int offTextColor;

    public float interval = 0.5f;

    public Image image;
    public Sprite onDefault;
    public Sprite offDefault;

    [HideInInspector]
    public bool on;

    public Color onTextRGB {
        get { return toColor(Colors.COLOR_DEFINITIONS[onTextColor]); }
    }

    public Color offTextRGB {
        get { return toColor(Colors.COLOR_DEFINITIONS[offTextColor]); }
    }

    static Color toColor(float[] rgb){
        return new Color(rgb[0] / 255f, rgb[1] / 255f, rgb[2] / 255f);
    }

    public virtual void Start(){
        image = GetComponent<Image>();
    }

    public abstract void startAnimation();

    public abstract void stopAnimation();

    public abstract void setOnState();

    public abstract void setOffState();
}
