// The player as the scene holds him: one object tagged "Stoner" with the physics, the NPC parts
// (NPCPlayer, Combat, Body with its bones, IK, Animator), the controllers, the map icon and the
// aim reticle; his weapon comes from WeaponInventory when Combat starts.
using DMM;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
	public static partial class GameScene
	{
		/// <summary>
		/// Builds the player as one object and stores it, its NPC part, its controller and its aim
		/// reticle in these static fields for the later parts to read. BuildPlayer adds the
		/// physics, animation, bone and combat components, makes the bones through Bone, then wires
		/// the HUD's attack and car-exit buttons to the StonerController and points the camera at
		/// him. It reads Hud, UIRoot and Canvas, so Build must call it after BuildUI.
		/// </summary>
		public static GameObject Player;
		public static NPCPlayer PlayerNPC;
		public static StonerController Stoner;
		/// <summary>The reticle Combat aims with.</summary>
		public static VisualTargetSystem Aim;

		static void BuildPlayer()
		{
			Player = Kit.Obj("Player", null, typeof(Rigidbody), typeof(CapsuleCollider), typeof(SphereCollider), typeof(Animator),
				typeof(Body), typeof(BipedIK), typeof(ThirdPersonController), typeof(StonerController), typeof(Combat));
			Player.tag = "Stoner";
			Player.layer = LayerMask.NameToLayer("Player");
			Player.GetComponent<Rigidbody>().mass = 80f;
			CapsuleCollider body = Player.GetComponent<CapsuleCollider>();
			Kit.Person(body);
			// The walk sphere sits at the feet: its center is 0.3 up and its radius is 0.3, so its
			// bottom touches the player's origin.
			SphereCollider walk = Player.GetComponent<SphereCollider>();
			walk.center = new Vector3(0f, 0.3f, 0f);
			walk.radius = 0.3f;
			// Base, hurt and fight layers.
			Player.GetComponent<Animator>().layerCount = 3;
			// The skinned mesh the outfits texture.
			Kit.Obj("Mesh", Player, typeof(SkinnedMeshRenderer));
			Outfits.dude = Player;

			// Bone parents each transform to Player, so these calls need the field assigned above;
			// the offsets are metres from the origin, with the head 1.7 up.
			Body bones = Player.GetComponent<Body>();
			bones.references.head = Bone("Head", 0f, 1.7f);
			bones.references.leftHand = Bone("LeftHand", -0.4f, 1f);
			bones.references.rightHand = Bone("RightHand", 0.4f, 1f);
			bones.references.leftFoot = Bone("LeftFoot", -0.15f, 0.05f);
			bones.references.rightFoot = Bone("RightFoot", 0.15f, 0.05f);

			PlayerNPC = Player.AddComponent<NPCPlayer>();
			PlayerNPC.isPlayer = true;
			PlayerNPC.settings = new NPCSettings { ownGangName = GanglandManager.GangName.PLAYER, isMale = true, combat = 10f, speed = 1f };
			Player.AddComponent<AutoSave>();
			DMMapIcon icon = Player.AddComponent<DMMapIcon>();
			icon.iconName = "Your Location";
			icon.rotate = true;
			icon.visibleOffMap = true;
			MapHelper.playerIcon = icon;

			// The attack button's press and release map to AttackStart and AttackEnd.
			Stoner = Player.GetComponent<StonerController>();
			Hud.attackButton.onDown.AddListener(Stoner.AttackStart);
			Hud.attackButton.onUp.AddListener(Stoner.AttackEnd);
			UIRoot.carUI.exitButton.onDown.AddListener(Stoner.ExitCar);
			CameraManager.CameraTarget = Player.transform;

			Combat combat = Player.GetComponent<Combat>();
			combat.targetLayers = LayerMask.GetMask("NPCs", "Props", "Traffic AI");
			combat.ignoreLayers = LayerMask.GetMask("Default");
			// The reticle gets its own root object rather than a place under the player, and its
			// crosshair image starts hidden.
			Aim = combat.aimAt = Kit.Obj("Target System").AddComponent<VisualTargetSystem>();
			Aim.targetTransform = Kit.Obj("Aim Target", Aim.gameObject).transform;
			Aim.crossImage = Kit.Image("Crosshair", Canvas);
			Aim.uiTransform = Aim.crossImage.transform;
			Aim.uiTransform.gameObject.SetActive(false);
			Aim.offset = Vector3.up;
			Aim.ignoreLayer = LayerMask.GetMask("Default");
		}

		/// <summary>
		/// Makes a named child of Player at a local offset with z kept at 0.
		/// </summary>
		static Transform Bone(string name, float x, float y)
		{
			Transform t = Kit.Obj(name, Player).transform;
			t.localPosition = new Vector3(x, y, 0f);
			return t;
		}
	}
}
