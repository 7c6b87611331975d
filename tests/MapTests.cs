/*
 * Checks map streaming: which ground, road and item objects show around a logged-in player, when
 * chunk requests are sent again, that a failed teleport is only logged, and how trees cycle
 * through their pool. Two tests run the whole client through Game and Server. The other tests
 * build Unity objects in-process and call TreesHandler and MapProvider.MapTransformation directly,
 * putting a pool into a private field by reflection.
 */
using System.Reflection;
using NorsaVio.Base;
using NorsaVio.Environment.Map.Object.Interactive.Tree;
using NorsaVio.Environment.Map.Provider;
using NorsaVio.Environment.Pools;
using NorsaVio.Gameplay;
using UnityEngine;
using Xunit;
using Zenject;

namespace NorsaVio.Tests
{
    public class MapTests
    {
        [Fact]
        public void LoginShowsTheChunksAroundThePlayerAndTheNearItems()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("admin");
            // The client logs that it could not spawn this item, so neither this item nor the one
            // at 102, 263 may be on screen, while the mushroom at 57, 110 must be.
            Assert.True(game.WaitFor("Can't spawn item at position (h1, 31, 137)"));
            var screen = game.Look(1);
            // Ground and road tiles must add up to 144 and cover -320 to 560 on both axes.
            Assert.Equal(144, game.Count("world ground(Clone)") + game.Count("world road(Clone)"));
            Assert.Contains("world ground(Clone) (-320.00, 0.00, -320.00)", screen);
            Assert.Contains("world ground(Clone) (560.00, 0.00, 560.00)", screen);
            Assert.Contains("world mushroom0(Clone) (57.00, 0.00, 110.00)", screen);
            Assert.DoesNotContain("(102.00, 0.00, 263.00)", screen);
            Assert.DoesNotContain("(31.00, 0.00, 137.00)", screen);
        }

        [Fact]
        public void WalkingMoreThan30UnitsAsksForTheChunksAgainAndHidesFarItems()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("admin");
            Assert.Contains("(22.00, 0.00, -145.00)", game.Look(1));
            server.Mark();
            // The first tap must not carry the player far enough to trigger new map requests, so
            // none are counted; the second tap does.
            game.Do("tap 640 300");
            game.Look(3);
            Assert.Equal(0, server.Count("\"a\":\"map\""));
            game.Do("tap 640 352");
            // The new requests are centred on 440, 440, and once they arrive the item at 22, -145
            // must be gone from the screen.
            Assert.True(server.WaitFor("\"a\":\"map\",\"id\":0,\"pos\":[440.0,0.0,440.0]", 25));
            Assert.Equal(9, server.Count("\"a\":\"map\""));
            Assert.DoesNotContain("(22.00, 0.00, -145.00)", game.Look(1));
        }

        [Fact]
        public void AFailedTeleportIsLoggedAndTheMapPanelGoesOn()
        {
            using var server = new Server();
            using var game = new Game(server);
            game.LogIn("admin");
            // A single number fails the teleport with an index error that is only logged; the
            // panel stays usable, and the two-number input 2 2 then puts the player at x 760 z 760
            // in chunk 2 2.
            game.Do("click MapButton", "type CoordsInput 760", "click TeleportButton");
            Assert.True(game.WaitFor("Error: System.IndexOutOfRangeException"));
            game.Do("type CoordsInput 2 2", "click TeleportButton");
            Assert.True(game.See("CoordinatesLabel \"x 760 z 760 chunk 2 2\""));
        }

        [Fact]
        public void FarItemsGoBackToTheirPoolAndComeBackScanned()
        {
            Tree tree = null;
            Player.Load(() => tree = new GameObject("tree").AddComponent<Tree>());
            var trees = new TreesPool();
            // One object is taken out with key 0 and the test's own tree is returned, so the
            // handler below must hand out exactly that instance.
            trees.GetObject((byte)0);
            trees.ReturnObject(tree);
            var holder = new GameObject();
            // The holder stays inactive while the component is added and its private pool set,
            // because Unity delays Awake on an inactive object until it is activated.
            holder.SetActive(false);
            var pools = holder.AddComponent<EnvironmentObjectsPools>();
            typeof(EnvironmentObjectsPools).GetField("_treesPool", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pools, trees);
            holder.SetActive(true);
            var character = new GameObject("me").AddComponent<CharController>();
            var player = new LocalPlayerController();
            player.SetCharacter(character);
            // The container fills TreesHandler's constructor from the given pools, player and
            // settings.
            var handler = new DiContainer().Instantiate<TreesHandler>(pools, player, new AppController.AppSettings());

            // The item at 100, 7 is then looked up with the key 1000007, which matches 100 * 10000
            // + 7.
            handler.AddItemData((100f, 7f, "w0"));
            handler.UpdateArea();
            Assert.Same(tree, handler.TryGetItemByHash(1000007));
            // After UpdateArea the tree is placed and visible but not active until TryActivateItem
            // succeeds.
            Assert.True(tree.gameObject.activeSelf && !tree.Active);
            Assert.Equal(new Vector3(100f, 0f, 7f), tree.transform.position);
            Assert.True(handler.TryActivateItem(1000007));
            tree.SetLevel(3);
            // Level 3 gives a height scale of 0.7.
            Assert.Equal(0.7f, tree.transform.localScale.y, 3);

            // At 300, 0, 0 the item is out of range, so UpdateArea must drop it from lookup,
            // deactivate the tree and return its scale to 1.
            character.transform.position = new Vector3(300f, 0f, 0f);
            handler.AddItemData((100f, 7f, "w0"));
            handler.UpdateArea();
            Assert.Null(handler.TryGetItemByHash(1000007));
            Assert.False(tree.gameObject.activeSelf);
            Assert.Equal(1f, tree.transform.localScale.y);

            // Back at the origin, the same instance comes back and is active at once.
            character.transform.position = Vector3.zero;
            handler.UpdateArea();
            Assert.Same(tree, handler.TryGetItemByHash(1000007));
            Assert.True(tree.Active);
            Assert.True(handler.TryRemoveObject(1000007));
            Assert.False(tree.gameObject.activeSelf);
            // A second removal fails, and so does activation after removal.
            Assert.False(handler.TryRemoveObject(1000007) || handler.TryActivateItem(1000007));
        }

        [Fact]
        public void ChunksFloorNegativeTilesAndCentreOnTheirMiddle()
        {
            var map = new MapProvider.MapTransformation();
            // On x, -41 floors to tile and chunk -1 rather than 0, while 39 on z stays 0.
            Assert.Equal(new Vector2Int(-1, 0), map.WorldToTilePos(new Vector3(-41f, 0f, 39f)));
            Assert.Equal(new Vector2Int(-1, 0), map.WorldToChunkPos(new Vector3(-41f, 0f, 39f)));
            Assert.Equal(new Vector2Int(0, 1), map.WorldToChunkPos(new Vector3(39f, 0f, 281f)));
            // The centre of chunk (-1, 0) is world position -200, 0, 120.
            Assert.Equal(new Vector3(-200f, 0f, 120f), map.ChunkToWorldPos(new Vector2Int(-1, 0)));
        }
    }
}
