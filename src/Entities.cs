/*
 * Keeps a static registry of components in which each exact runtime type appears at most once.
 * Types are matched with GetType equality, so a subclass counts as a different type from its base.
 * Lookups and removals search the list in order.
 */
using UnityEngine;
using System.Collections.Generic;

public class Entities : PrefabSingleton<Entities> {

   
	/// <summary>
	/// When a component of the same type is already registered, the call returns false. With forced
	/// set, the old one is replaced and the call returns true.
	/// </summary>
	public static bool RegisterComponent (Component component, bool forced = false)
	{
		foreach( Component comp in registeredComponentsList )
		{
			if( comp.GetType() == component.GetType() )
			{
				if(forced)
				{
					// The method returns right after changing the list, so the foreach goes no
					// further over the modified collection.
					registeredComponentsList.Remove(comp);
					registeredComponentsList.Add(component);
					Debug.Log("ENTITIES: Replaced " + component.GetType() + "!");
					return true;
				}
				else
				{
					Debug.Log("ENTITIES: Tried to register " + component.GetType() + "!");
					return false;
				}
			}
		}

		registeredComponentsList.Add(component);
		Debug.Log("ENTITIES: Registered " + component.GetType() + "!");
		return true;
	}

	public static Component GetRegisteredComponent (Component component)
	{
        return GetRegisteredComponent(component.GetType());
	}

    /// <summary>
    /// Returns the first component whose exact type matches. If none is found it logs an error and
    /// returns null.
    /// </summary>
    public static Component GetRegisteredComponent(System.Type type)
    {
        //try to get from registered components
        foreach (Component comp in registeredComponentsList)
        {
            if (comp.GetType() == type)
            {
                return comp;
            }
        }

        Debug.LogError("ENTITIES: Woops, requested " + type + " not registered!");
        return null;

    }

	public static bool UnregisterComponent (Component component) 
	{
		if(registeredComponentsList.Contains(component))
		{
			registeredComponentsList.Remove(component);
			return true;
		}
		else
		{
			Debug.LogError("ENTITIES: Woops, " + component + " cannot be removed");
			return false;
		}

	}

	/// <summary>
	/// Removes only the first component of the given type and then returns.
	/// </summary>
	public static bool UnregisterComponent(System.Type type)
	{
		foreach(Component comp in registeredComponentsList)
		{
			if(comp.GetType() == type)
			{
				registeredComponentsList.Remove(comp);
				return true;
			}
		}

		Debug.LogError ("ENTITIES: woops, " + type + " type cannot be removed");
		return false;
	}

	/// <summary>
	/// One list shared by every caller of these static methods.
	/// </summary>
	static List<Component> 	registeredComponentsList = new List<Component>();
}
