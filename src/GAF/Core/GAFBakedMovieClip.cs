/*
 * When state caching is on, computes each baked object state's four corner vertices ahead of time.
 * It builds a matrix from the state's 2x2 linear part (a, b, c, d), converts the state's pixel
 * position into units, and adds the object's serialized offset and the clip's pivot offset. When
 * caching is off, the vertices are cleared to null.
 */
namespace GAF.Core
{
	using System.Collections.Generic;
	using UnityEngine;
	using GAFInternal.Data;
	using GAFInternal.Core;
	using GAFInternal.Objects;
	using GAF.Objects;

	/////////////////////////////////////////////////////
	//	GAFBakedMovieClip

	[ExecuteInEditMode]
	[AddComponentMenu("GAF/GAFBakedMovieClip")]
	[RequireComponent(typeof(GAFBakedObjectsManager))]
	public class GAFBakedMovieClip : GAFMovieClipInternal<GAFBakedObjectsManager>
	{
		//////////////////////////////////////////////////////////////////////////
		//	PROTECTED / PRIVATE METHODS
		//////////////////////////////////////////////////////////////////////////

		protected override void setState( ref GAFObjectStateData _State, Dictionary<uint, IGAFObject> _Objects )
		{
			if( settings.cacheStates )
			{
				_State.vertices = new Vector3[ 4 ];

				// For example, 100 pixels per unit at scale 2 gives 50, so a local x of 100
				// becomes 2 units.
				float _PPU = settings.pixelsPerUnit / settings.scale;

				Matrix4x4 _Transform = Matrix4x4.identity;

				IGAFObjectImpl _Impl = _Objects[ _State.id ].impl;

				_Transform[ 0, 0 ] = _State.a;
				_Transform[ 0, 1 ] = _State.c;
				_Transform[ 1, 0 ] = _State.b;
				_Transform[ 1, 1 ] = _State.d;

				_Transform[ 0, 3 ] = _State.localPosition.x / _PPU + _Impl.serializedProperties.offset.x + settings.pivotOffset.x;
				// The Y position is negated, which flips the state's Y axis before the offsets are
				// added.
				_Transform[ 1, 3 ] = -_State.localPosition.y / _PPU + _Impl.serializedProperties.offset.y + settings.pivotOffset.y;
				_Transform[ 2, 3 ] = 0;

				for( int _i = 0; _i < _Impl.initialVertices.Length; ++_i )
				{
					_State.vertices[ _i ] = _Transform.MultiplyPoint3x4( _Impl.initialVertices[ _i ] );
				}
			}
			else
			{
				_State.vertices = null;
			}
		}
	}
}
