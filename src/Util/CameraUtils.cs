using System;
using Rage;
using Rage.Native;

namespace San_Andreas_TrashMaster.Util
{
	/// <summary>
	/// Thin wrapper over a native camera handle. It holds no other state, so every property reads
	/// or writes the game directly.
	/// </summary>
	public sealed class Cam
	{
		int _handle;

		/// <summary>
		/// Creates a new <see cref="Cam"/>.
		/// </summary>
		/// <param name="position">The position for the camera to be created at.</param>
		/// <param name="rotation">The rotation for the camera to be created with.</param>
		/// <param name="FOV">The field of view for the camera to be created with.</param>
		/// <returns>The <see cref="Cam"/> that got created.</returns>
		public static Cam Create(Vector3 position, Vector3 rotation, float FOV)
		{
			// The position and rotation arguments are passed straight through to the native in
			// order, followed by the field of view.
			return new Cam(NativeFunction.CallByName<int>("CREATE_CAM_WITH_PARAMS", "DEFAULT_SCRIPTED_CAMERA", position.X, position.Y, position.Z, rotation.X, rotation.Y, rotation.Z, FOV, 1, 2));
		}

		/// <summary>
		/// Gets or sets the rendering <see cref="Cam"/>.
		/// </summary>
		/// <value>
		/// The rendering <see cref="Cam"/>.
		/// </value>
		public static Cam RenderingCamera
		{
			// Each read makes a new wrapper, so two reads are not the same object even for the
			// same camera.
			get { return new Cam(NativeFunction.CallByName<int>("GET_RENDERING_CAM")); }
			set
			{
				// Null turns scripted rendering off and returns to the gameplay camera. Any other
				// value is made active and scripted rendering is turned on.
				if (value == null)
				{
					NativeFunction.CallByName<uint>("RENDER_SCRIPT_CAMS", false, 0, 3000, 1, 0);
				}
				else
				{
					value.IsActive = true;
					NativeFunction.CallByName<uint>("RENDER_SCRIPT_CAMS", true, 0, 3000, 1, 0);
				}
			}
		}

		/// <summary>
		/// Destroys all scripted cameras.
		/// </summary>
		public static void DestroyAll()
		{
			NativeFunction.CallByName<uint>("DESTROY_ALL_CAMS", 0);
		}


		private Cam(int handle)
		{
			_handle = handle;
		}

		/// <summary>
		/// Gets the native handle of the <see cref="Cam"/>.
		/// </summary>
		public int Handle { get { return _handle; } }
		/// <summary>
		/// Gets or sets the position of the <see cref="Cam"/>.
		/// </summary>
		/// <value>
		/// The position of the <see cref="Cam"/>.
		/// </value>
		public Vector3 Position
		{
			get { return NativeFunction.CallByName<Vector3>("GET_CAM_COORD", Handle); }
			set { NativeFunction.CallByName<uint>("SET_CAM_COORD", Handle, value.X, value.Y, value.Z); }
		}
		/// <summary>
		/// Gets or sets the direction the <see cref="Cam"/> is facing (based off the <see cref="Rotation"/>).
		/// </summary>
		/// <value>
		/// The facing direction of the <see cref="Cam"/>.
		/// </value>
		public Vector3 Direction
		{
			get
			{
				var rotation = Rotation;
				// This converts degrees to radians; the constant is 180 divided by pi. X is pitch
				// and Z is heading.
				double pitch = rotation.X / 57.29577951308232;
				double heading = rotation.Z / 57.29577951308232;
				// The horizontal part is scaled by the cosine of the pitch. For example, a pitch
				// of 90 gives a straight-up vector of (0, 0, 1).
				double horizontalLength = Math.Abs(Math.Cos(pitch));
				return new Vector3((float)(-Math.Sin(heading) * horizontalLength), (float)(Math.Cos(heading) * horizontalLength), (float)Math.Sin(pitch));
			}
			set
			{
				// The input is normalized first, so the vector's length has no effect on the
				// angles. Roll is always set to 0.
				value.Normalize();
				var pitchDirection = Vector3.Normalize(new Vector3(value.Z, new Vector3(value.X, value.Y, 0.0f).Length(), 0.0f));
				Rotation =
					new Vector3((float)(Math.Atan2(pitchDirection.X, pitchDirection.Y) * 57.29577951308232), 0,
						(float)(-Math.Atan2(value.X, value.Y) * 57.29577951308232));
			}
		}
		/// <summary>
		/// Gets or sets the rotation of the <see cref="Cam"/>.
		/// </summary>
		/// <value>
		/// The rotation of the <see cref="Cam"/>.
		/// </value>
		public Vector3 Rotation
		{
			// The second argument selects the rotation order, the same one used when reading the
			// gameplay camera.
			get { return NativeFunction.CallByName<Vector3>("GET_CAM_ROT", Handle, 2); }
			set { NativeFunction.CallByName<uint>("SET_CAM_ROT", Handle, value.X, value.Y, value.Z); }
		}

		/// <summary>
		/// Points the <see cref="Cam"/> at the specified position.
		/// </summary>
		/// <param name="target">The target position.</param>
		public void PointAt(Vector3 target)
		{
			NativeFunction.CallByName<uint>("POINT_CAM_AT_COORD", Handle, target.X, target.Y, target.Z);
		}
		/// <summary>
		/// Points the <see cref="Cam"/> at the target <see cref="Entity" />.
		/// </summary>
		/// <param name="target">The target <see cref="Entity"/>.</param>
		public void PointAt(Entity target)
		{
			// The zero offset aims at the entity's own origin.
			NativeFunction.CallByName<uint>("POINT_CAM_AT_ENTITY", Handle, target, 0f, 0f, 0f, true);
		}
		/// <summary>
		/// Points the <see cref="Cam"/> at the target <see cref="Entity" />.
		/// </summary>
		/// <param name="target">The  target <see cref="Entity"/>.</param>
		/// <param name="offset">The offset from the <see cref="Entity"/>.</param>
		public void PointAt(Entity target, Vector3 offset)
		{
			NativeFunction.CallByName<uint>("POINT_CAM_AT_ENTITY", Handle, target, offset.X, offset.Y, offset.Z, true);
		}
		/// <summary>
		/// Points the <see cref="Cam"/> at the target <see cref="Ped" />.
		/// </summary>
		/// <param name="target">The target <see cref="Ped"/>.</param>
		/// <param name="boneIndex">The bone index of the <see cref="Ped"/> to follow.</param>
		public void PointAt(Ped target, int boneIndex)
		{
			NativeFunction.CallByName<uint>("POINT_CAM_AT_PED_BONE", Handle, target, boneIndex, 0f, 0f, 0f, true);
		}
		/// <summary>
		/// Points the <see cref="Cam"/> at the target <see cref="Ped" />.
		/// </summary>
		/// <param name="target">The target <see cref="Ped"/>.</param>
		/// <param name="boneIndex">The bone index of the <see cref="Ped"/> to follow.</param>
		/// <param name="offset">The offset from the <see cref="Ped"/>.</param>
		public void PointAt(Ped target, int boneIndex, Vector3 offset)
		{
			NativeFunction.CallByName<uint>("POINT_CAM_AT_PED_BONE", Handle, target, boneIndex, offset.X, offset.Y, offset.Z, true);
		}
		/// <summary>
		/// Stops the <see cref="Cam"/> from pointing at anything.
		/// </summary>
		public void StopPointing()
		{
			NativeFunction.CallByName<uint>("STOP_CAM_POINTING", Handle);
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Cam"/> is the currently active camera.
		/// </summary>
		/// <value>
		///   <c>true</c> if this <see cref="Cam"/> is the active camera; otherwise, <c>false</c>.
		/// </value>
		public bool IsActive
		{
			get { return NativeFunction.CallByName<bool>("IS_CAM_ACTIVE", Handle); }
			set { NativeFunction.CallByName<uint>("SET_CAM_ACTIVE", Handle, value); }
		}
		/// <summary>
		/// Gets a value indicating whether this <see cref="Cam"/> exists.
		/// </summary>
		/// <returns>
		///   <c>true</c> if this <see cref="Cam"/> exists; otherwise, <c>false</c>.
		/// </returns>
		public bool Exists()
		{
			return NativeFunction.CallByName<bool>("DOES_CAM_EXIST", Handle);
		}
		/// <summary>
		/// Destroy this <see cref="Cam"/>.
		/// </summary>
		public void Destroy()
		{
			// This releases the native camera, and the handle is invalid afterwards. The wrapper
			// object stays alive, so call Exists before reusing it.
			NativeFunction.CallByName<uint>("DESTROY_CAM", Handle, 0);
		}
	}
	/// <summary>
	/// Read-only access to the game's own camera; nothing here changes it.
	/// </summary>
	public static class GameplayCamera
	{
		/// <summary>
		/// Gets the position of the gameplay camera.
		/// </summary>
		/// <value>
		/// The position of the gameplay camera.
		/// </value>
		public static Vector3 Position
		{
			get { return NativeFunction.CallByName<Vector3>("GET_GAMEPLAY_CAM_COORD"); }
		}

		/// <summary>
		/// Gets the rotation of the gameplay camera.
		/// </summary>
		/// <value>
		/// The rotation of the gameplay camera.
		/// </value>
		public static Vector3 Rotation
		{
			get { return NativeFunction.CallByName<Vector3>("GET_GAMEPLAY_CAM_ROT", 2); }
		}
	}
}
