/*
 * Tests of battle view components built inside the test process. Each test creates its objects in
 * Player.Load, then steps frames or executes click commands through Player. It then checks the
 * resulting positions and Clicked events. Positions are compared through ToString, so the expected
 * strings carry two decimals.
 */
using NorsaVio.UI.Battle;
using NorsaVio.WorldSpaceBattle;
using UnityEngine;
using Xunit;

namespace NorsaVio.Tests
{
    public class BattleUiTests
    {
        [Fact]
        public void BattleCameraStaysUntilGivenATargetThenKeepsBehindIt()
        {
            WorldBattleCamera camera = null;
            Transform target = null;
            Player.Load(() =>
            {
                camera = new GameObject("BattleCamera").AddComponent<WorldBattleCamera>();
                target = new GameObject("Target").transform;
            });
            // The camera has no target yet, so the next frame must leave it at the origin however
            // far the target is.
            target.localPosition = new Vector3(10f, 0f, 3f);
            Player.Frame();
            Assert.Equal("(0.00, 0.00, 0.00)", camera.transform.position.ToString());
            camera.SetTarget(target);
            Player.Frame();
            // After SetTarget, one frame puts the camera at the target's x and y and 5 units
            // behind it in z: 3 - 5 = -2.
            Assert.Equal("(10.00, 0.00, -2.00)", camera.transform.position.ToString());
        }

        [Fact]
        public void ObstacleIsPlacedAndRaisesClicked()
        {
            UIBattleObstacle obstacle = null;
            Player.Load(() => obstacle = new GameObject("Obstacle", typeof(RectTransform)).AddComponent<UIBattleObstacle>());
            var clicks = 0;
            obstacle.Clicked += () => clicks++;
            obstacle.Position = new Vector2(30f, 40f);
            // The click command names the GameObject created in Load.
            Player.Execute("click Obstacle");
            Assert.Equal(1, clicks);
            // The anchored position is cast to Vector3 so its text has three components, matching
            // the expected string.
            Assert.Equal("(30.00, 40.00, 0.00)", ((Vector3)((RectTransform)obstacle.transform).anchoredPosition).ToString());
        }

        [Fact]
        public void BattlePlayerShowsItsFrozenStateAndRaisesClicked()
        {
            UIBattlePlayer player = null;
            Player.Load(() =>
            {
                player = new GameObject("BattlePlayer").AddComponent<UIBattlePlayer>();
                player.FrozenIcon = new GameObject("FrozenIcon");
            });
            var clicks = 0;
            player.Clicked += () => clicks++;
            // Init(false) must hide the frozen icon, which the last assert checks.
            player.Init(false);
            Player.Execute("click BattlePlayer");
            Assert.Equal(1, clicks);
            Assert.False(player.FrozenIcon.activeSelf);
        }

        [Fact]
        public void HexCellIsPlacedAndRaisesClickedWithItsPoint()
        {
            UIHexGridCell cell = null;
            Player.Load(() => cell = new GameObject("Cell", typeof(RectTransform)).AddComponent<UIHexGridCell>());
            var point = default(Vector2Int);
            cell.Init(new Vector2Int(3, 4));
            // The handler receives the grid point that Init stored, not the screen position set
            // afterwards.
            cell.Clicked += p => point = p;
            cell.Position = new Vector2(75f, 43f);
            Player.Execute("click Cell");
            Assert.Equal(new Vector2Int(3, 4), point);
            Assert.Equal("(75.00, 43.00, 0.00)", ((Vector3)((RectTransform)cell.transform).anchoredPosition).ToString());
        }
    }
}
