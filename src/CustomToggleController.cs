/*
 * Switches a UI image pair between an on look and an off look. In the editor, OnValidate copies
 * the background's current color and the icon's current material into serialized fields. ToggleOn
 * restores those saved values when passed true, or applies disabledColor and clears the icon
 * material when passed false, then records the state in isEnabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomToggleController : MonoBehaviour {
    public Image background;                                                                                         
    public Image icon;                                                                                                 
    public Color disabledColor;                                                                                     

    [SerializeField]
    Color defaultColor;                                                                                                      
    [SerializeField]
    Material defaultMaterial;                                                                                          
    [HideInInspector]
    public bool isEnabled = true;                                                                                      

    /// <summary>
    /// Runs in the editor whenever inspector values change or load, so the saved defaults follow
    /// what background and icon show at that moment.
    /// </summary>
    private void OnValidate() {
        if (background != null) {
            defaultColor = background.color;                                                                      
        }

        if (icon != null) {
            defaultMaterial = icon.material;                                                                         
        }
    }

    void Start() {
    }

    void Update() {
    }

    public void ToggleOn(bool val) {
        background.color = val ? defaultColor : disabledColor;                                         
        // A null material makes the Image fall back to its default UI material.
        icon.material = val ? defaultMaterial : null;                                                          
        isEnabled = val;                                                                                                         
    }                                                                                      
}
