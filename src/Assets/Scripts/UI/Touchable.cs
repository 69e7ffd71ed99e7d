/*
 * An invisible Graphic that can still be raycast: it builds an empty mesh. While enabled it stays
 * in TouchableRegistry, which is the only list TouchableRaycaster tests.
 */
using UnityEngine;
using UnityEngine.UI;

[ AddComponentMenu( "College Football/UI/Touchable" ) ]
public class Touchable : Graphic
{
	protected override void OnEnable()
	{
		base.OnEnable();
		TouchableRegistry.Instance.Register( this );
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		TouchableRegistry.Instance.Deregister( this );
	}

	public override bool Raycast( Vector2 sp, Camera eventCamera )
	{
		// Any active, enabled instance counts as hit; ForceTouchable overrides this.
		return this.gameObject.activeInHierarchy && this.isActiveAndEnabled;
	}

	[System.Obsolete]
	protected override void OnFillVBO( System.Collections.Generic.List< UIVertex > vbo ){}
	
	[System.Obsolete]
	protected override void OnPopulateMesh( Mesh m ){ m.Clear(); }

	protected override void OnPopulateMesh( VertexHelper toFill )
	{
		toFill.Clear();
	}
}
