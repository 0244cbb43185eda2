using UnityEngine;

using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem.Examples {
	
	/// <summary>
	/// This example demonstrates how to register a C# function with the Lua interpreter.
	/// </summary>
	public class LuaExample : MonoBehaviour {
		
		void Start() {
			// The target is null because sqrt is static. The lambda is never called; it only
			// identifies the method.
			Lua.RegisterFunction("sqrt", null, SymbolExtensions.GetMethodInfo(() => sqrt(0)));
		}
		
		// This method can be registered by calling Lua.RegisterFunction("sqrt", null, SymbolExtensions.GetMethodInfo(() => sqrt(0)));
		// You can then use "sqrt(1)" in a Lua script to get the square root of 1.
		public static float sqrt(float x) {
			return Mathf.Sqrt(x);
		}
		
	}
	
}
