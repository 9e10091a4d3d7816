using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;


/// <summary>
/// Used to load and store the panels instantiated (main menu, animals menu, challenge, hud, modals, etc).
/// </summary>
public class PanelLoader : UnitBehaviour {

    [SerializeField] private GameObject[] _panels;

    /// <summary>
    /// Load and instantiate new menus for the dictionary used in UI Manager.
    /// </summary>
    /// <returns>The menus dictionary to be stored in UI Manager.</returns>
    public Dictionary<Type, PanelBase> LoadPanels()
    {
        // Keys are the concrete component type, so two prefabs with the same panel class cannot
        // both be registered. The second is logged as repeated and stays instantiated but
        // unreachable.
        var menus = new Dictionary<Type, PanelBase>(_panels.Length);
        
        for (int i = 0; i < _panels.Length; i++)
        {
            Transform panelTransform = Instantiate(_panels[i]).transform;
            // Parented without keeping world position so the panel takes the canvas layout, then
            // hidden until opened.
            panelTransform.SetParent(this.transform, false);
            panelTransform.gameObject.SetActive(false);

            // Each prefab needs a PanelBase on its root object; Initialize runs once here.
            var menu = panelTransform.GetComponent<PanelBase>();
            menu.Initialize();
            
            try
            {
                menus.Add(menu.GetType(), menu);
            }
            catch (Exception e)
            {
                Debug.LogError("Repeated panel " + _panels[i].name);
                Debug.LogException(e);
            }
        }       

        return menus;
    }
}
