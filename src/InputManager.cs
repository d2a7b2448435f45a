/*
 * Turns configured key presses into game events. Awake wraps each KeyCode mapping in a key-down
 * test, Update polls them all and raises ActionDown, and a handler subscribed in Start passes
 * Jump, Exit and SpawnBox on to their own events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class InputManager : SerializedMonoBehaviour
{
    List<Pair<Func<bool>, PlayerAction>> _keyMappings = new List<Pair<Func<bool>, PlayerAction>>();

    [SerializeField]
    List<Pair<KeyCode, PlayerAction>> _customKeyMappings = new List<Pair<KeyCode, PlayerAction>>();
    
    public void Awake()
    {
	    // Runs once in Awake, so mappings added to _customKeyMappings later are never polled.
	    foreach (Pair<KeyCode,PlayerAction> customKeyMapping in _customKeyMappings)
	    {
		    // Each lambda captures its own loop variable, so each one checks its own key; two
		    // mappings with the same key both fire.
		    _keyMappings.Add(new Pair<Func<bool>, PlayerAction>(() => Input.GetKeyDown(customKeyMapping.Key),
			    customKeyMapping.Value));
	    }
    }

    public void Start()
    {
        ActionDown += SendPlayerActions;
    }

    private void SendPlayerActions(PlayerAction action)
    {
	    // Any other action values reach ActionDown listeners only.
	    switch (action)
	    {
		    case PlayerAction.Jump:
			    Jump?.Invoke();
			    break;
		    case PlayerAction.Exit:
			    Exit?.Invoke();
			    break;
		    case PlayerAction.SpawnBox:
			    SpawnBox?.Invoke();
			    break;
	    }
    }
    

    public void Update()
    {
        foreach (var mapping in _keyMappings)
        {
            if (mapping.Key())
            {
                ActionDown?.Invoke(mapping.Value);
            }
        }
    }

    public event Action<PlayerAction> ActionDown;
    public event Action Jump;
    public event Action SpawnBox;
    public event Action Exit;
}
