/*
 * Interfaces for attributes exposing colour and editability; the ranged one adds start and end
 * values.
 */
using UnityEngine;

namespace SolbeVan.Fenvitia.Attributo {
	public interface IColoredAttribute {
		Color Color { get; }
		bool Editable { get; }
	}

	public interface IRangedAttribute : IColoredAttribute { 
		float Start { get; }
		float End { get; }
	}
}
