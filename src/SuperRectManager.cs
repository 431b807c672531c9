/*
 * Keeps a single shared registry of up to four mask slots, stored as the rows of a Matrix4x4, and
 * publishes it to shaders. Slot 0 is reserved as the default and starts out used.
 * GetNewSuperRectIndex and RemoveSuperRect claim and free the other slots, keeping a count
 * alongside the per-slot flags. Each call to Update rewrites row 0 and pushes the whole matrix to
 * the global shader property _SuperRectMasks.
 */
using UnityEngine;


public class SuperRectManager
{
	/// <summary>
	/// Created lazily on the first read of Instance; the private constructor runs Init.
	/// </summary>
	private static SuperRectManager instance = null;

	public static SuperRectManager Instance
	{
		get
		{
			if( instance == null )
			{
				instance = new SuperRectManager();
			}
			return instance;
		}
	}

	public void Init()
	{
		numSuperRects = 1;
		superRectSlotsUsed[0] = true;
		superRectSlotsUsed[1] = false;
		superRectSlotsUsed[2] = false;
		superRectSlotsUsed[3] = false;

		Vector4 r0;

		// Huge extents make every row an effectively unbounded rectangle (x, y min; z, w max)
		// until a slot is given real bounds.
		r0.x = -1000000000000f;
		r0.y = -1000000000000f;
		r0.z = +1000000000000f;
		r0.w = +1000000000000f;

		superRectMasks.SetRow( 0, r0 );
		superRectMasks.SetRow( 1, r0 );
		superRectMasks.SetRow( 2, r0 );
		superRectMasks.SetRow( 3, r0 );
	}


	public Matrix4x4 superRectMasks = new Matrix4x4();
	private int numSuperRects;
	public bool[] superRectSlotsUsed = new bool[kMaxSuperRects];
	public const int kMaxSuperRects = 4;
	private int frameCount;

	private SuperRectManager()
	{
		Init();
	}

	public int GetDefaultSuperRectIndex()
	{
		return 0;
	}

	public int GetNewSuperRectIndex()
	{
		// The check allows a count of at most 3. Starting from 1, the first call raises it to 2
		// and the second to 3; a third call fails and logs an error.
		if( numSuperRects + 1 < kMaxSuperRects )
		{
			numSuperRects++;

			for( int i = 0; i < kMaxSuperRects; i++ )
			{
				if( !superRectSlotsUsed[i] )
				{
					superRectSlotsUsed[i] = true;
					return i;
				}
			}
			Debug.LogError("All slots are registered as full, yet the max rect limit has not been reached!");

		}
		else
		{
			Debug.LogError("Too many Super Rect Masks in the scene!");
		}
		// Failure returns 0, the default slot, so a caller still receives a valid index.
		return 0;
	}

	public void RemoveSuperRect( int index )
	{
		if( index < 0 || index >= kMaxSuperRects )
		{
			Debug.LogError( "Invalid index!" );
			return;
		}

		if( !superRectSlotsUsed[index] )
		{
			Debug.LogError("Attempting to remove a super rect from a slot that is already free (or looks that way)");
		}

		superRectSlotsUsed[index] = false;

		// The count is decremented even when the slot was already free.
		numSuperRects--;
	}

	public void Update()
	{
		frameCount++;

		// Cycles 0, 1, 2, 3 across successive calls, and each step picks a different corner
		// orientation for row 0.
		int superRectIndex = frameCount % kMaxSuperRects;
		
		Vector4 rect = new Vector4(0,0,0,0);
		
		switch( superRectIndex )
		{
		case 0:
			rect = new Vector4( -1000000000000f, -1000000000000f, +1000000000000f, +1000000000000f );
			break;
			
		case 1:
			rect = new Vector4( +1000000000000f, -1000000000000f, -1000000000000f, +1000000000000f );
			break;
			
		case 2:
			rect = new Vector4( +1000000000000f, +1000000000000f, -1000000000000f, -1000000000000f );
			break;	
			
		case 3:
			rect = new Vector4( -1000000000000f, +1000000000000f, +1000000000000f, -1000000000000f );
			break;	
		}
		
		superRectMasks.SetRow( 0, rect );

		Shader.SetGlobalMatrix( "_SuperRectMasks", superRectMasks );
	}
}
