/*
 * When state caching is on, precomputes each object state's four vertices by applying only the
 * state's 2x2 linear part to the object's initial vertices. The translation column stays at
 * identity, so position is not baked in here. When caching is off, the vertices are null.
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
	//	GAFMovieClip

	[ExecuteInEditMode]
	[AddComponentMenu("GAF/GAFMovieClip")]
	[RequireComponent(typeof(GAFObjectsManager))]
	public class GAFMovieClip : GAFMovieClipInternal<GAFObjectsManager>
	{
		//////////////////////////////////////////////////////////////////////////
		//	PROTECTED / PRIVATE METHODS
		//////////////////////////////////////////////////////////////////////////

		protected override void setState( ref GAFObjectStateData _State, Dictionary<uint, IGAFObject> _Objects )
		{
			if( settings.cacheStates )
			{
				_State.vertices = new Vector3[ 4 ];

				Matrix4x4 _Transform = Matrix4x4.identity;

				IGAFObjectImpl _Impl = _Objects[ _State.id ].impl;

				// The element at [0,1] multiplies y into the new x, and the element at [1,0]
				// multiplies x into the new y: x' = a·x + c·y and y' = b·x + d·y.
				_Transform[ 0, 0 ] = _State.a;
				_Transform[ 0, 1 ] = _State.c;
				_Transform[ 1, 0 ] = _State.b;
				_Transform[ 1, 1 ] = _State.d;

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
