/*
 * UI text that stores a raw string, possibly a '$' id, and resolves it through LC.T on every read
 * of text. It rebuilds its geometry when the language changes while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Localized Text")]
public class LocalizedText : Text{

    protected override void OnEnable(){
        base.OnEnable();
        // Subscribing only while enabled keeps disabled texts off the static event.
        Localization.OnLocalizationChange += LocalizationChanged;
    }
    protected override void OnDisable(){
        base.OnDisable();
        Localization.OnLocalizationChange -= LocalizationChanged;
    }

    /// <summary>
    /// Gives the unresolved stored string, e.g. "$101", for saving; its setter discards values.
    /// </summary>
    public string savableText{
        get { return base.text; }
        private set { }
    }

    public override string text {
        get { 
            return LC.T(base.text);
        }
        set {
            base.text = value;
            UpdateGeometry();
         }
    }
    
    private void LocalizationChanged()
    {
        UpdateGeometry();
    }
}
