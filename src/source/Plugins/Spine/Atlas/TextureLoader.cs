/*
 * Declares the contract for loading a texture into an atlas page from a path, and for unloading a
 * texture passed as any object.
 */
using System;

using UnityEngine;

namespace Spine {
	public interface TextureLoader {
		void Load (AtlasPage page, String path);
		void Unload (System.Object texture);
	}
}
