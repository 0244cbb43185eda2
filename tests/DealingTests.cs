// Issue 7 jobs: the action button, customers and their areas, selling and buying weed through
// dialogue, pickups, weed plants, the gas pump, and the scene's dialogue helpers.
using System.Linq;
using dalreno;
using GameHost;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// Each test starts a Session at GameScene.DealingAt and moves the player only with timed stick
	/// pushes through Walk, so the distances depend on the walking speed. It then uses the Action
	/// button, clicks through dialogue and checks the WL singleton, Dialogue System Lua variables,
	/// the Logs and the Look text. Several tests continue past s.Restart().Play() to check what the
	/// save kept: customer trust, the dealer's stock and weed plants.
	/// </summary>
	public class DealingTests
	{
		static void Walk(Session s, float h, float v, float seconds)
		{
			// Walk releases the stick and waits another 0.2 s, so the player has stopped before
			// the next check or click.
			s.Do("stick " + h + " " + v);
			s.Wait(seconds);
			s.Do("stick 0 0");
			s.Wait(0.2f);
		}

		static int Weed => Singleton<WL>.Instance.Weed;
		static int Cash => Singleton<WL>.Instance.Cash;
		/// <summary>The customers in this district (other parts place their own people in theirs).</summary>
		static NPCCustomer[] Customers => Object.FindObjectsOfType<NPCCustomer>().Where(c => Vector3.Distance(c.transform.position, GameScene.DealingAt) < 150f).ToArray();
		/// <summary>
		/// Said returns the newest dialogue line not spoken by the player, or null when there is
		/// none.
		/// </summary>
		static string Said(Session s) => s.Logs.LastOrDefault(l => l.StartsWith("Dialogue: ") && !l.StartsWith("Dialogue: Player"));

		[Fact]
		public void TheActionButtonShowsTheNameAndUsesIt()
		{
			Session s = new Session().At(GameScene.DealingAt).Play();
			Assert.DoesNotContain("Action", s.Look());
			// Three seconds east brings the player to the map sign; two seconds back west takes
			// him out of its range.
			Walk(s, 1f, 0f, 3f);
			string look = s.Look();
			Assert.Contains("Usable Name: Map", look);
			Assert.Contains("Action", look);
			// The sign's OnUse() copies its icon onto the gas station's.
			Assert.False(GameScene.GasPump.GetComponent<DMM.DMMapIcon>().enabled);
			s.Do("click Action");
			Assert.True(GameScene.GasPump.GetComponent<DMM.DMMapIcon>().enabled);
			Walk(s, -1f, 0f, 2f);
			look = s.Look();
			Assert.DoesNotContain("Usable Name", look);
			Assert.DoesNotContain("Action", look);
		}

		[Fact]
		public void TheHoodSpawnsNamedCustomersAndLevelsUnlockAreas()
		{
			Session s = new Session().At(GameScene.DealingAt).Play();
			Walk(s, -1f, 0f, 7f);
			// Seven seconds west enters the hood, which raises the alert and sets InHood.
			Assert.Contains("Alert: The hood. Customers find you here.", s.Logs);
			Assert.True(DialogueLua.GetVariable("InHood").AsBool);
			Assert.Equal(GameScene.Hood, Singleton<SpawnerManager>.Instance.customerArea);
			s.Wait(15f);
			NPCCustomer[] spawned = Customers;
			Assert.NotEmpty(spawned);
			// Every hood customer must have two capitalised words of letters as a name.
			Assert.All(spawned, c => Assert.Matches("^[A-Z][a-z]+ [A-Z][a-z]+$", c.customer.info.npcName));
			// The area counts its customers by name (two may draw the same one).
			Assert.Equal(spawned.Select(c => c.customer.info.npcName).Distinct().Count(), GameScene.Hood.ActiveCustomers());

			CustomerArea uptown = GameScene.Customers.areas[1];
			Assert.False(uptown.gameObject.activeSelf);
			// Setting the level to 3 must switch on the second area at once, with no Wait.
			Singleton<WL>.Instance.Level = 3;
			Assert.True(uptown.gameObject.activeSelf);
			Walk(s, 1f, 0f, 3f);
			Assert.False(DialogueLua.GetVariable("InHood").AsBool);
		}

		[Fact]
		public void SellingWeedPaysInACashPickupAndTheCustomerComesBackTrusted()
		{
			Session s = new Session().At(GameScene.DealingAt).Play();
			Singleton<WL>.Instance.Weed = 10;
			// 25.5 s west brings the player to a customer; the 3 s wait lets the request line
			// play.
			Walk(s, -1f, 0f, 25.5f);
			s.Do("click Action");
			s.Wait(3f);
			int quantity = Singleton<DealDialogue>.Instance.quantity;
			// The requested amount is read from DealDialogue, so the test holds for any quantity.
			Assert.Equal("Dialogue: Customer: \"Yo, you holding? I need " + quantity + "g.\"", Said(s));
			CustomerLogic customer = Singleton<DealDialogue>.Instance.customer;
			s.Do("slide DealSlider -90");
			string look = s.Look();
			Assert.Contains("Deal Chance: 90%", look);
			int price = GameScene.Deal.Price;
			Assert.Contains("Deal Price: " + price, look);
			s.Do("click Deal");
			Assert.False(GameScene.Deal.gameObject.activeSelf);
			Assert.Equal(10 - quantity, Weed);
			// One sale gives trust 1 and adds the quantity and one customer to the dialogue
			// variables.
			Assert.Equal(1, customer.info.npcTrust);
			Assert.Equal(quantity, DialogueLua.GetVariable("WeedSold").AsInt);
			Assert.Equal(1, DialogueLua.GetVariable("CustomersServed").AsInt);
			s.Wait(3f);
			Assert.Equal("Dialogue: Customer: \"Good stuff. Pleasure doing business.\"", Said(s));
			Assert.False(DialogueManager.IsConversationActive);

			// The cash lies at the customer's feet, in front of him.
			Walk(s, -1f, 0f, 0.5f);
			Walk(s, 0f, 1f, 0.25f);
			// Cash equals the price exactly, since the session starts with none and the pickup is
			// the only source.
			Assert.Equal(price, Cash);
			Assert.Equal(price, DialogueLua.GetVariable("CashMade").AsInt);

			// Leaving the hood saves its customers; back again after a restart, the trusted one keeps his name.
			string name = customer.info.npcName;
			// 21.5 s east takes the player back out of the hood, which saves its customers before
			// the menu and restart.
			Walk(s, 1f, 0f, 21.5f);
			s.Do("click Menu");
			s = s.Restart().Play();
			// He is one of the customers the hood draws from as they come and go.
			Walk(s, -1f, 0f, 8f);
			// The loop waits up to 120 s for the trusted customer; Single then also fails if more
			// than one customer carries trust.
			for (int i = 0; i < 120 && !Customers.Any(c => c.customer.info.npcTrust > 0); i++) s.Wait(1f);
			NPCCustomer back = Customers.Single(c => c.customer.info.npcTrust > 0);
			Assert.Equal(name, back.customer.info.npcName);
			Assert.Equal(1, back.customer.info.npcTrust);
			Assert.Equal(name, back.usable.GetName());
			Assert.True(back.mapIcon.enabled);
		}

		[Fact]
		public void ACustomerDissesACancelTurnsAwayShortWeedFleesGangColoursAndAStrangerOnlyBarks()
		{
			Session s = new Session().At(GameScene.DealingAt).Play();
			Singleton<WL>.Instance.Weed = 10;
			Walk(s, -1f, 0f, 8f);
			// The 45 s wait lets the hood spawn enough customers for the three encounters.
			s.Wait(45f);
			Walk(s, -1f, 0f, 18f);
			Assert.True(Customers.Length >= 3);

			s.Do("click Action");
			s.Wait(3f);
			s.Do("click CancelDeal");
			Assert.False(GameScene.Deal.gameObject.activeSelf);
			s.Wait(3f);
			Assert.Equal("Dialogue: Customer: \"Nah, that's robbery. Forget it.\"", Said(s));
			// A cancelled deal keeps all 10g.
			Assert.Equal(10, Weed);

			// 1g is below any amount the next customer asks for, so the deal is refused for short
			// weed.
			Singleton<WL>.Instance.Weed = 1;
			s.Wait(1f);
			s.Do("click Action");
			s.Wait(1f);
			Assert.Equal("Dialogue: Customer: \"You ain't even got " + Singleton<DealDialogue>.Instance.quantity + "g? Waste of my time.\"", Said(s));
			s.Wait(3f);

			Singleton<OutfitInventory>.Instance.SetGang("CRIP");
			s.Wait(1f);
			int lines = s.Logs.Count(l => l.StartsWith("Dialogue: "));
			s.Do("click Action");
			s.Wait(1f);
			// With rival gang colours, no new dialogue line may appear, and at least one customer
			// must have set flee in its AI memory.
			Assert.Equal(lines, s.Logs.Count(l => l.StartsWith("Dialogue: ")));
			Assert.Contains(Customers, c => c.aiRig.AI.WorkingMemory.GetItem<bool>("flee"));

			// Out of the hood the street spawner sends passers-by, who have no name.
			s = new Session().At(GameScene.DealingAt).Play();
			// 24.5 s south leaves the hood, so the one customer nearby comes from the street
			// spawner and has an empty name.
			Walk(s, 0f, -1f, 24.5f);
			NPCCustomer stranger = Customers.Single();
			Assert.Equal("", stranger.customer.info.npcName);
			s.Do("click Action");
			Assert.Contains("Bark: Customer: \"I don't know you, man.\"", s.Logs);
			Assert.Contains("Bark Text: I don't know you, man.", s.Look());
			Assert.False(DialogueManager.IsConversationActive);
		}

		[Fact]
		public void TheDealerSellsOnlyForCashWithinCapacityAndThenRestocks()
		{
			Session s = new Session().At(GameScene.DealingAt).Play();
			Walk(s, 0f, 1f, 7.5f);
			Walk(s, -1f, 0f, 7f);
			Assert.True(GameScene.Dealer.aiRig.AI.WorkingMemory.GetItem<bool>("follow"));
			Assert.Contains("Bark: Dre: \"Psst! Over here.\"", s.Logs);

			s.Do("click Action");
			Assert.Equal("Dialogue: Dealer: \"New face. Name's Dre. I sell, you buy, nobody talks.\"", Said(s));
			s.Do("click Continue");
			// The offer is 10g for $100; with the session's starting cash, the first attempt is
			// turned down.
			Assert.Equal("Dialogue: Dealer: \"I got 10g for $100. You in?\"", Said(s));
			s.Do("click Continue");
			s.Do("click Response1");
			Assert.Equal("Dialogue: Dealer: \"Come back when you got the cash.\"", Said(s));
			s.Wait(3f);

			Singleton<WL>.Instance.Cash = 150;
			Singleton<WL>.Instance.Weed = 20;
			s.Do("click Action");
			Assert.Equal("Dialogue: Dealer: \"I got 10g for $100. You in?\"", Said(s));
			s.Do("click Continue");
			s.Do("click Response1");
			// Holding 20g, the extra 10g is refused, and the $150 is not charged.
			Assert.Equal("Dialogue: Dealer: \"You can't carry all that. Lose some first.\"", Said(s));
			s.Wait(3f);

			Singleton<WL>.Instance.Weed = 0;
			s.Do("click Action");
			s.Do("click Continue");
			s.Do("click Response1");
			Assert.Equal("Dialogue: Dealer: \"Pleasure doing business. It's on the ground.\"", Said(s));
			// With no weed, the deal goes through: 150 - 100 = 50, and the 10g lies on the ground
			// to be picked up.
			Assert.Equal(50, Cash);
			s.Wait(3f);
			Walk(s, -1f, 0f, 0.5f);
			Walk(s, 0f, 1f, 0.25f);
			Assert.Equal(10, Weed);

			s.Do("click Menu");
			s = s.Restart().Play();
			Walk(s, 0f, 1f, 7.5f);
			Walk(s, -1f, 0f, 7f);
			s.Do("click Action");
			// After the restart the dealer has no stock, so the sale must have been saved.
			Assert.Equal("Dialogue: Dealer: \"I'm dry. Come back later.\"", Said(s));
		}

		[Fact]
		public void APickupOnTheWayRaisesTheLevelAndWeedGrowsHarvestableAcrossARestart()
		{
			Session s = new Session().At(GameScene.DealingAt).Play();
			Walk(s, 1f, 0f, 7.5f);
			Walk(s, 0f, -1f, 7.4f);
			// The pickup on the way raises the level from 1 to 2.
			Assert.Equal(2, Singleton<WL>.Instance.Level);
			Assert.Contains("Dialogue: Sign: \"Wild weed grows here for the known faces of the hood. Harvest it when it's grown.\"", s.Logs);
			s.Wait(50f);
			WeedPlant plant = Object.FindObjectOfType<WeedPlant>();
			Assert.InRange(plant.progress, 0.1f, 0.99f);
			// It comes up anywhere in the field's square, not only on its diagonal (where x and z move alike).
			Vector3 d = plant.transform.position - GameScene.WeedField.spawnAreas[0].transform.position;
			// The offsets are compared to 2 decimal places, so x and z must differ by at least
			// about 0.005.
			Assert.NotEqual(d.x, d.z, 2);
			Assert.Contains("Usable Name: Kush [", s.Look());
			s.Do("click Action");
			Assert.Contains("Alert Line: Can't harvest immature weed plants!", s.Look());
			Assert.Equal(0, Weed);

			s.Do("click Menu");
			s = s.Restart().Play();
			Walk(s, 1f, 0f, 7.5f);
			Walk(s, 0f, -1f, 7.4f);
			// Another plant has come up beside the restored one.
			Assert.Equal(2, Singleton<ASS>.Instance.GetList<WeedInfo>("MJ_", null).Count);
			s.Wait(30f);
			Assert.Contains("Usable Name: Kush [100%]", s.Look());
			s.Do("click Action");
			// Each grown plant yields 10g, and its save entry is removed within 0.5 s.
			Assert.Equal(10, Weed);
			s.Wait(0.5f);
			Assert.Single(Singleton<ASS>.Instance.GetList<WeedInfo>("MJ_", null));
			// The label moves to the other plant; once that is harvested too, it goes.
			s.Do("click Action");
			Assert.Equal(20, Weed);
			s.Wait(0.5f);
			Assert.Empty(Object.FindObjectsOfType<WeedPlant>());
			Assert.DoesNotContain("Action", s.Look());
		}

		[Fact]
		public void TheGasPumpFillsThePlayersLastCarForItsPrice()
		{
			Session s = new Session().At(GameScene.DealingAt).Play();
			// The plainest car, parked: its awakening waits for its parts to be set.
			GameObject car = new GameObject("Sedan", typeof(Rigidbody), typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer), typeof(ImpactDeformable));
			car.SetActive(false);
			AwesomeTrafficAI ai = car.AddComponent<AwesomeTrafficAI>();
			ai.enabled = false;
			AwesomeController controller = car.AddComponent<AwesomeController>();
			controller.ai = ai;
			controller.m_rigidbody = car.GetComponent<Rigidbody>();
			CarDamage tank = car.AddComponent<CarDamage>();
			// With initOnStart, the tank starts at gasOnStart, 20 of 100, so a fill-up is needed.
			tank.initOnStart = true;
			tank.gasOnStart = 20f;
			car.SetActive(true);
			Singleton<WL>.Instance.Cash = 150;
			// On foot, with no car driven yet, the pump takes nothing.
			Walk(s, 1f, 0f, 4.5f);
			s.Wait(1f);
			Assert.Contains("Usable Name: Fill Up [$100]", s.Look());
			s.Do("click Action");
			Assert.Equal(150, Cash);

			// Making the hand-built car the player's car controller gives the pump a car to fill.
			GameScene.Stoner.carController = controller;
			s.Do("click Action");
			s.Wait(1.5f);
			// 150 - 100 = 50 and the tank is full.
			Assert.Equal(50, Cash);
			Assert.Equal(100f, tank.Gas);
			s.Do("click Action");
			// A second fill with $50 costs nothing and shows the popup instead.
			Assert.Equal(50, Cash);
			Assert.Contains("Popup Title: NOT ENOUGH CASH!", s.Look());
		}
	}
}
