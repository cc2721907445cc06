/*
 * Drives the single context action button. Setting Type removes the button's click listeners, adds
 * the one callback for the new action from the four supplied at construction, and loads the
 * matching icon from Resources. Assigning the current type again does nothing, so listeners never
 * pile up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ActionButton {
    public enum ActionButtonType{
        None,
        Hand,
        Bonfire,
        Pumpkin,
        Door
    }
    ActionButtonType type;
    /// <summary>
    /// Write-only. None removes the listeners but keeps the last sprite shown.
    /// </summary>
    public ActionButtonType Type{
        set{
            if(type != value){
                button.onClick.RemoveAllListeners();
                type = value;
                switch(type){
                case ActionButtonType.None:
                    button.onClick.RemoveAllListeners();
                    break;
                case ActionButtonType.Hand:
                    button.onClick.AddListener(TakeThing);
                    sprite.sprite = Resources.Load<Sprite>("Pics/Hand");
                    break;
                case ActionButtonType.Bonfire:
                    button.onClick.AddListener(OpenBonfire);
                    sprite.sprite = Resources.Load<Sprite>("Inventory/Pics/Bonfire");
                    break;
                case ActionButtonType.Pumpkin:
                    button.onClick.AddListener(Harvest);
                    sprite.sprite = Resources.Load<Sprite>("Inventory/Pics/PumpkinGarden");
                    break;
                case ActionButtonType.Door:
                    button.onClick.AddListener(UseDoor);
                    sprite.sprite = Resources.Load<Sprite>("Inventory/Pics/Door");
                    break;
                }
            }
        }
    }

    Image sprite;
    Button button;

    UnityAction TakeThing;
    UnityAction OpenBonfire;
    UnityAction Harvest;
    UnityAction UseDoor;

    /// <summary>
    /// Stores the button, its image and one callback per action type. It starts as None without
    /// touching the button's existing listeners.
    /// </summary>
    public ActionButton(Image _sprite, Button _button, UnityAction _takeThing, UnityAction _openBonfire, UnityAction _harvest, UnityAction _useDoor){
        sprite = _sprite;
        button = _button;
        TakeThing = _takeThing;
        OpenBonfire = _openBonfire;
        Harvest = _harvest;
        UseDoor = _useDoor;
        type = ActionButtonType.None;
    }
}
