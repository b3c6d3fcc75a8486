using UnityEngine;

namespace ParticlePlayground {
	#region Enums

	/// <summary>
	/// The possible types of emission. 
	/// </summary>
	public enum EMISSIONMODEC {
		/// <summary>
		/// The Time emission mode (default). The target will emit particles based on EmissionRate in seconds.
		/// </summary>
		Time,

		/// <summary>
		/// The Scripted emission mode. The target will emit particles by calling the Emit method from a script.
		/// </summary>
		Scripted
	}

	/// <summary>
	/// The possible types of lerping.
	/// </summary>
	public enum LERPTYPEC {
		/// <summary>
		/// The PositionColor type. Particles will be lerped towards the target transforms position and color.
		/// </summary>
		PositionColor,

		/// <summary>
		/// The Position type. Particles will be lerped towards the target transforms position.
		/// </summary>
		Position,

		/// <summary>
		/// The Color type. Particles will be lerped towards the target transforms color.
		/// </summary>
		Color
	}

	/// <summary>
	/// The type of Manipulator to use.
	/// </summary>
	public enum MANIPULATORTYPEC {
		/// <summary>
		/// The None manipulator type.
		/// </summary>
		None,

		/// <summary>
		/// The Attractor manipulator type.
		/// </summary>
		Attractor,

		/// <summary>
		/// The AttractorGravitational manipulator type.
		/// </summary>
		AttractorGravitational,

		/// <summary>
		/// The Repellent manipulator type.
		/// </summary>
		Repellent,

		/// <summary>
		/// The Property manipulator type.
		/// </summary>
		Property,

		/// <summary>
		/// The Combined manipulator type.
		/// </summary>
		Combined,

		/// <summary>
		/// The Vortex manipulator type.
		/// </summary>
		Vortex
	}

	/// <summary>
	/// The shape of the manipulator sphere.
	/// </summary>
	public enum MANIPULATORSHAPEC {
		/// <summary>
		/// The Sphere shape.
		/// </summary>
		Sphere,

		/// <summary>
		/// The Box shape.
		/// </summary>
		Box
	}

	/// <summary>
	/// The transition method to use.
	/// </summary>
	public enum MANIPULATORPROPERTYTRANSITIONC {
		/// <summary>
		/// No transition. The modification will be applied instantly when the particle is inside.
		/// </summary>
		None,

		/// <summary>
		/// Lerp transition. The modification will be lerped to using the manipulators sphere as an area to determine the lerp value.
		/// </summary>
		Lerp,

		/// <summary>
		/// Linear transition. The modifcation will be linearly lerped to based on delta time. The lerp duration will be based on manipulatorPropertyTime.
		/// </summary>
		Linear
	}

	/// <summary>
	/// The type of property to modify.
	/// </summary>
	public enum MANIPULATORPROPERTYTYPEC {
		/// <summary>
		/// No modification.
		/// </summary>
		None,

		/// <summary>
		/// The Color modification.
		/// </summary>
		Color,

		/// <summary>
		/// The Velocity modification.
		/// </summary>
		Velocity,

		/// <summary>
		/// The AdditiveVelocity modification.
		/// </summary>
		AdditiveVelocity,

		/// <summary>
		/// The Size modification.
		/// </summary>
		Size,

		/// <summary>
		/// The Target modification.
		/// </summary>
		Target,

		/// <summary>
		/// The Death state.
		/// </summary>
		Death,

		/// <summary>
		/// The Attractor behaviour.
		/// </summary>
		Attractor,

		/// <summary>
		/// The Gravitational attractor behaviour.
		/// </summary>
		Gravitational,

		/// <summary>
		/// The Repellent behaviour.
		/// </summary>
		Repellent,

		/// <summary>
		/// The LifetimeColor modification.
		/// </summary>
		LifetimeColor,

		/// <summary>
		/// The Vortex behaviour.
		/// </summary>
		Vortex,

		/// <summary>
		/// The MeshTarget modification.
		/// </summary>
		MeshTarget,

		/// <summary>
		/// The SkinnedMeshTarget modification.
		/// </summary>
		SkinnedMeshTarget
	}

	/// <summary>
	/// The transition type for ScriptedTriggerColor.
	/// </summary>
	public enum TRANSITIONTYPEC {
		/// <summary>
		/// Linear transition.
		/// </summary>
		Linear,

		/// <summary>
		/// EaseIn transition (cubic).
		/// </summary>
		EaseIn,

		/// <summary>
		/// EaseOut transition (cubic).
		/// </summary>
		EaseOut
	}

	/// <summary>
	/// The turbulence type.
	/// </summary>
	public enum TURBULENCETYPE {
		/// <summary>
		/// None.
		/// </summary>
		None,

		/// <summary>
		/// Simplex.
		/// </summary>
		Simplex,

		/// <summary>
		/// Perlin.
		/// </summary>
		Perlin
	}
	#pragma warning restore 1591
	
	/// <summary>
	/// The calculation type for velocity bending (makes an emitted particle follow the normal of emitter's surface).
	/// </summary>
	public enum VELOCITYBENDINGTYPEC {
		/// <summary>
		/// The normal will be calculated using the source position.
		/// </summary>
		SourcePosition,

		/// <summary>
		/// The normal will be calculated using the particle delta position.
		/// </summary>
		ParticleDeltaPosition
	}

	/// <summary>
	/// The order in which particles are born.
	/// </summary>
	public enum SORTINGC {
		/// <summary>
		/// Scrambled.
		/// </summary>
		Scrambled,

		/// <summary>
		/// ScrambledLinear.
		/// </summary>
		ScrambledLinear,

		/// <summary>
		/// Burst.
		/// </summary>
		Burst,

		/// <summary>
		/// Linear.
		/// </summary>
		Linear,

		/// <summary>
		/// Reversed.
		/// </summary>
		Reversed,

		/// <summary>
		/// NearestNeighbor.
		/// </summary>
		NearestNeighbor,

		/// <summary>
		/// NearestNeighborReversed.
		/// </summary>
		NearestNeighborReversed,

		/// <summary>
		/// Custom.
		/// </summary>
		Custom,
	}

	/// <summary>
	/// The way to determine if a particle is using color from the target.
	/// </summary>
	public enum COLORSOURCEC {
		/// <summary>
		/// Source.
		/// </summary>
		Source,

		/// <summary>
		/// LifetimeColor.
		/// </summary>
		LifetimeColor,

		/// <summary>
		/// LifetimeColors.
		/// </summary>
		LifetimeColors
	}

	/// <summary>
	/// The way to sort using target.
	/// </summary>
	public enum TARGETSORTINGC {
		/// <summary>
		/// The target will be scrambled.
		/// </summary>
		Scrambled,

		/// <summary>
		/// The target will be linear.
		/// </summary>
		Linear,

		/// <summary>
		/// The target will be reversed.
		/// </summary>
		Reversed
	}

	/// <summary>
	/// The sorting type for meshes and textures.
	/// </summary>
	public enum MESHMODEC {
		/// <summary>
		/// UV channel.
		/// </summary>
		Uv,

		/// <summary>
		/// Vertex.
		/// </summary>
		Vertex
	}

	/// <summary>
	/// The brush detail.
	/// </summary>
	public enum BRUSHDETAILC {
		/// <summary>
		/// Perfect.
		/// </summary>
		Perfect,

		/// <summary>
		/// High.
		/// </summary>
		High,

		/// <summary>
		/// Medium.
		/// </summary>
		Medium,

		/// <summary>
		/// Low.
		/// </summary>
		Low
	}

	/// <summary>
	/// The type of Event.
	/// </summary>
	public enum EVENTTYPEC {
		/// <summary>
		/// This event fires when a particle is born. The members have no explicit values, so their
		/// ordinals follow declaration order. Adding or moving a member changes the stored value of
		/// every member after it. Add new event types only at the end.
		/// </summary>
		Birth,
		/// <summary>
		/// This event fires when a particle dies.
		/// </summary>
		Death,
		/// <summary>
		/// This event fires when a particle collides, using whichever collision system
		/// COLLISIONTYPEC selects.
		/// </summary>
		Collision,
		/// <summary>
		/// This event fires on a timer rather than in response to a change in particle state.
		/// </summary>
		Time
	}

	/// <summary>
	/// The type of collision system.
	/// </summary>
	public enum COLLISIONTYPEC {
		/// <summary>
		/// Physics3D.
		/// </summary>
		Physics3D,

		/// <summary>
		/// Physics2D.
		/// </summary>
		Physics2D
	}

	/// <summary>
	/// The inheritance type of Event due to Overflow.
	/// </summary>
	public enum EVENTINHERITANCEC {
		/// <summary>
		/// The Event will take all properties from the overflow source and use the end result, ignoring the User/Particle settings.
		/// </summary>
		User,

		/// <summary>
		/// The Event will take particle properties (velocity, color and size) and use it.
		/// </summary>
		Particle,

		/// <summary>
		/// The Event will take all properties from the overflow source and use the original source.
		/// </summary>
		Source
	}

	/// <summary>
	/// The broadcast type of Event.
	/// </summary>
	public enum EVENTBROADCASTC {
		/// <summary>
		/// The Event will be broadcasted to the target only.
		/// </summary>
		Target,

		/// <summary>
		/// The Event will be broadcasted to all attached event listeners.
		/// </summary>
		EventListeners,

		/// <summary>
		/// The Event will be broadcasted to both the target and attached event listeners.
		/// </summary>
		Both
	}

	/// <summary>
	/// The overflow mode of Event.
	/// </summary>
	public enum OVERFLOWMODEC {
		/// <summary>
		/// The overflowing particles will use the position of the transform of the source playground.
		/// </summary>
		SourceTransform,

		/// <summary>
		/// The overflowing particles will be placed at world origin.
		/// </summary>
		World,

		/// <summary>
		/// The overflowing particles will be placed at the world-space position of the particle itself.
		/// </summary>
		SourcePoint
	}

	/// <summary>
	/// The way to consume a texture color.
	/// </summary>
	public enum PIXELMODEC {
		/// <summary>
		/// Bilinear.
		/// </summary>
		Bilinear,

		/// <summary>
		/// Pixel32.
		/// </summary>
		Pixel32
	}

	/// <summary>
	/// The space on which to calculate scattering.
	/// </summary>
	public enum SOURCESCATTERSPACEC {
		/// <summary>
		/// Local.
		/// </summary>
		Local,

		/// <summary>
		/// Global.
		/// </summary>
		Global
	}

	/// <summary>
	/// The source type.
	/// </summary>
	public enum SOURCEC {
		/// <summary>
		/// State.
		/// </summary>
		State,

		/// <summary>
		/// Transform.
		/// </summary>
		Transform,

		/// <summary>
		/// WorldObject.
		/// </summary>
		WorldObject,

		/// <summary>
		/// SkinnedWorldObject.
		/// </summary>
		SkinnedWorldObject,

		/// <summary>
		/// Script.
		/// </summary>
		Script,

		/// <summary>
		/// Paint.
		/// </summary>
		Paint,

		/// <summary>
		/// Projection.
		/// </summary>
		Projection
	}

	#pragma warning restore 1591

	#endregion

	/// <summary>
	/// Particle system delegate.
	/// </summary>
	public delegate void OnPlaygroundParticle(PlaygroundEventParticle particle);
}
