/*
 * A lazily created singleton list of enabled Touchables. Their OnEnable and OnDisable fill and
 * empty it, and TouchableRaycaster reads it.
 */
using System.Collections.Generic;

public class TouchableRegistry
{
    private static TouchableRegistry s_instance = null;

    public static TouchableRegistry Instance
    {
        get
        {
            if( null == s_instance )
            {
                s_instance = new TouchableRegistry();
            }

            return s_instance;
        }
    }

    public List< Touchable > Touchables { get; private set; }

    private TouchableRegistry()
    {
        Touchables = new List< Touchable >();
    }

    public void Register( Touchable touchable )
    {
        Touchables.Add( touchable );
    }

    public void Deregister( Touchable touchable )
    {
        // Removes only the first matching entry. Register accepts duplicates, so each Register
        // needs its own Deregister.
        Touchables.Remove( touchable );
    }
}
