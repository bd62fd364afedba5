/*
 * Empty Unity PropertyAttribute that marks serialized fields and carries no settings of its own.
 */
using UnityEngine;

public class AnimImporterAttribute : PropertyAttribute {

	public AnimImporterAttribute() {

	}

}
