/*
 * Declares a type that applies overrides from a Neuron node.
 */
using UnityEngine;
using DeepThought;
using LitJson;

public interface IOverridable
{
	void Override(Neuron node);
}
