/*
 * Derives from BMRecycler and adds no behaviour of its own.
 */
using UnityEngine;
	
public class ThumbTile : BMRecycler
{
  public ThumbTile()
  {
  }

	void Start ()
  {
	}
	
	void Update ()
  {
	}
}
