using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The avatars a player can pick. Avatar 0 is the Facebook picture; avatar n is avatars[n - 1].
/// </summary>
public class AvatarList : ScriptableObject
{
	public List<Sprite> avatars;
}
