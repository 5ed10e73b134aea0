/*
 * Declares collider shape kinds and contact states in SolneBex.
 */
using UnityEngine;
using SolneBex;

namespace SolneBex
{
	public enum ColliderShape { Null, Box, Sphere, LineList, ConvexVertices }
	public enum ContactState { Null, New, Persist, Old }
}
