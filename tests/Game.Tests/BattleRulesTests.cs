using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Battle;
using ServerStandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The damage, guard and buff rules of the battle code, checked in running fights against the units' stats and the masters.</summary>
	public class BattleRulesTests : ServerRun
	{
		static Battle.Battle B { get { return UnityEngine.Object.FindObjectOfType<Battle.Battle>(); } }

		/// <summary>Logs in as the seeded user 100001 and starts the first quest of the stage (no stage line: the newest stage, the boss).</summary>
		static string Fight(params string[] stage) { return Fight((Action)null, stage); }

		/// <summary>The same, with the server's masters changed first (before the client downloads them).</summary>
		static string Fight(Action changeMasters, params string[] stage)
		{
			Run.Login();
			changeMasters?.Invoke();
			return Run.Lines(Run.ToQuestList.Concat(stage)
				.Concat(new[] { "click QuestListContent/SaviorListBtn1", "run", "send Canvas OnTapQuestStart", "frames 600" }).ToArray());
		}

		/// <summary>The unit whose command is awaited, then the lines of its action (and of the turns up to the next command).</summary>
		static string Act(out UnitBase actor, params string[] lines)
		{
			actor = B.unit[B.turn];
			return Run.Lines(lines.Concat(new[] { "frames 400" }).ToArray());
		}

		/// <summary>The damage messages (101, 106) of a log: critical?, target name, damage.</summary>
		static List<Tuple<bool, string, int>> Hits(string log)
		{
			return Regex.Matches(log, "GetBattleMessage:(クリティカル！)?(\\S+?)に([０-９]+)のダメージ！").Cast<Match>()
				.Select(m => Tuple.Create(m.Groups[1].Success, m.Groups[2].Value, int.Parse(new string(m.Groups[3].Value.Select(c => (char)(c - 0xFF10 + '0')).ToArray())))).ToList();
		}

		/// <summary>Sets a field of one row of a master of the started server stand-in.</summary>
		static void SetMaster(string master, string key, int id, string field, object value)
		{
			var masters = (Dictionary<string, Dictionary<string, object>>)typeof(GameServer).GetField("masters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Run.Server);
			((object[])masters[master]["rows"]).Cast<Dictionary<string, object>>().First(r => Convert.ToInt32(r[key]) == id)[field] = value;
		}

		static object[] Procs(int type, string param)
		{
			return new object[] { new Dictionary<string, object> { { "proc_type", type }, { "proc_turn", 1 }, { "work_terms", 0 }, { "proc_param", param } } };
		}

		static int Master(string table, string key, object id, string field) { return (int)GameManager.GetSql(table, key + "=" + id)[0][field]; }

		/// <summary>CorrectionByBattleType for the types 1 to 3 of the seeded data: 1 beats 3, 3 beats 2, 2 beats 1 (x1.5), the reverse x0.5.</summary>
		static float Type(int my, int other) { return my == other ? 1f : (my % 3) + 1 == other ? 0.5f : 1.5f; }

		/// <summary>The range of one hit: (attack x buff x power x [1, 1.1] - def / 2) x type, at least 1, halved by guard, x1.5 on a critical.</summary>
		static void InRange(Tuple<bool, string, int> hit, float attack, int def, float type, bool guard)
		{
			float k = (guard ? 0.5f : 1f) * (hit.Item1 ? 1.5f : 1f);
			int lo = (int)(Math.Max(1f, (attack - def / 2) * type) * k), hi = (int)(Math.Max(1f, (attack * 1.1f - def / 2) * type) * k);
			Assert.True(lo <= hit.Item3 && hit.Item3 <= Math.Max(1, hi), hit.Item2 + " took " + hit.Item3 + ", the rules give " + lo + ".." + hi);
		}

		static float PlayerAttack(UnitBase p) { return p.atk + Master("weapon_mst", "weapon_id", p.master["weapon_id"], "atk_addition"); }
		static int PlayerDef(UnitBase p) { return p.def + Master("dress_mst", "dress_id", p.master["dress_id"], "def_addition"); }

		[Fact]
		public void AttackDamageFollowsStatsTypesAndIsAtLeastOne()
		{
			Fight("send Canvas OnSelStage 1", "run");
			int enemyHits = 0;
			for (int i = 0; i < 3; i++)
			{
				UnitBase actor;
				Dictionary<UnitBase, int> before = B.unitEnemy.ToDictionary(e => (UnitBase)e, e => e.hp);
				List<Tuple<bool, string, int>> hits = Hits(Act(out actor, "click UIWindowCommand/Panel1"));
				Assert.NotEmpty(hits);
				// the actor's hit takes exactly the shown number from one slime's LP (down to 0)
				UnitBase target = before.Keys.Single(e => e.hp < before[e]);
				Assert.Equal(Math.Min(hits[0].Item3, before[target]), before[target] - target.hp);
				InRange(hits[0], PlayerAttack(actor), target.def, Type(actor.battle_type, target.battle_type), false);
				// a slime's attack (40) is under every member's defence / 2: the rules floor it at 1
				foreach (Tuple<bool, string, int> h in hits.Skip(1).Where(h => h.Item2 != "スライム"))
				{
					UnitBase p = B.unitPlayer.First(u => u.name == h.Item2);
					Assert.True(B.unitEnemy[0].atk * 1.1f < PlayerDef(p) / 2);
					Assert.Equal(1, h.Item3);
					enemyHits++;
				}
			}
			Assert.True(enemyHits > 0);
		}

		[Fact]
		public void GuardHalvesTheHitsTakenUntilTheMemberActsAgain()
		{
			List<Tuple<bool, string, int>> first = Hits(Fight());
			UnitBase boss = B.unitEnemy[0];
			// the boss (agl 60) strikes before any command: a full hit on a member who has not guarded
			UnitBase p = B.unitPlayer.First(u => u.name == first[0].Item2);
			InRange(first[0], boss.atk, PlayerDef(p), Type(boss.battle_type, p.battle_type), false);
			// the two standing members guard; the boss's next hits land on a guarding member at half
			List<Tuple<bool, string, int>> guarded = new List<Tuple<bool, string, int>>();
			for (int i = 0; i < 2; i++) { UnitBase actor; guarded.AddRange(Hits(Act(out actor, "click UIWindowCommand/Panel2"))); Assert.Equal("guard", ((UnitPlayer)actor).previousAction); }
			Assert.NotEmpty(guarded);
			foreach (Tuple<bool, string, int> h in guarded)
			{
				p = B.unitPlayer.First(u => u.name == h.Item2);
				InRange(h, boss.atk, PlayerDef(p), Type(boss.battle_type, p.battle_type), true);
			}
		}

		[Fact]
		public void AttackBuffRaisesTheHitByItsStepAndWearsOffAfterItsTurns()
		{
			Fight("send Canvas OnSelStage 1", "run");
			UnitBase bell, actor;
			// ベル's added skill 3 (proc 125 "1@0@0@10000", 2 turns) on herself: attack buff +1 step, x1.2
			Run.Lines("click UIWindowCommand/Panel3", "frames 60");
			Assert.Equal("ブレイブ", Run.Text("UIWindowCommand/Panel1/SkillName"));
			string log = Act(out bell, "click UIWindowCommand/Panel1", "frames 30", "click UIButtonActionOK");
			Assert.Equal("ベル", bell.name);
			Assert.Contains("GetBattleMessage:ベルの攻撃力が上がった！", log);
			Assert.Equal(new[] { 1, 0, 0 }, bell.buff.Select(x => (int)x));
			UnitBase slime = B.unitEnemy[0];
			for (int turn = 1; turn <= 2; turn++)
			{
				// the others guard; her turn then starts by counting the buff down: 1 turn left, then worn off and her hit is plain again
				string between = Act(out actor, "click UIWindowCommand/Panel2") + Act(out actor, "click UIWindowCommand/Panel2");
				Assert.Equal(turn == 2, between.Contains("GetBattleMessage:ベルの攻撃力が元に戻った！"));
				log = Act(out actor, "click UIWindowCommand/Panel1");
				Assert.Same(bell, actor);
				int step = turn == 1 ? 1 : 0;
				Assert.Equal(step, (int)bell.buff[Battle.Battle.BUFF_TYPE_ATTACK]);
				InRange(Hits(log)[0], PlayerAttack(bell) * (1f + step * 0.2f), slime.def, Type(bell.battle_type, slime.battle_type), false);
			}
		}

		[Fact]
		public void PassivesAndSkillsOfTheMastersShapeStatsHitsAndTheFightsEnd()
		{
			// passive 1 (アリア, ベル) recomputes the stats from the base points (proc 104); the slimes take x0.5 from every
			// type (proc 105 "0@50"); ベル's skill 3 fells one enemy (proc 212)
			Fight(() =>
			{
				SetMaster("passive_skill", "passive_skill_id", 1, "proc_data", Procs(104, "0@0@0@0@0@0@0"));
				SetMaster("monster", "monster_id", 1, "monster_passive_skill_data", new object[] { new Dictionary<string, object> { { "skill_id", 1 } } });
				SetMaster("monster_passive_skill", "monster_passive_skill_id", 1, "proc_data", Procs(105, "0@50"));
				SetMaster("active_skill", "active_skill_id", 3, "effect_target", 1);
				SetMaster("active_skill", "active_skill_id", 3, "proc_data", Procs(212, "1000"));
			}, "send Canvas OnSelStage 1", "run");
			UnitBase aria = B.unitPlayer.First(u => u.name == "アリア"), bell, actor;
			float level = (int)aria.master["level"] / 2f;
			Assert.Equal((int)((aria.con * level * 4.5f + aria.intelligence * 30f) / 2f + aria.con * 10f), aria.def);
			// a slime felled in the first of two waves, with the other standing, ends neither the wave nor the fight
			Run.Lines("click UIWindowCommand/Panel3", "frames 60");
			string log = Act(out bell, "click UIWindowCommand/Panel1", "frames 30", "click UIButtonActionOK");
			Assert.Equal("ベル", bell.name);
			Assert.Equal(1, B.unitEnemy.Count(e => e.hp == 0));
			Assert.DoesNotContain("戦いが終わった", log);
			Assert.NotEqual(Battle.Battle.State.BattleFinished, B.state);
			// the next hit on the standing slime is halved by its passive
			UnitBase slime = B.unitEnemy.First(e => e.hp > 0);
			Tuple<bool, string, int> hit = Hits(Act(out actor, "click UIWindowCommand/Panel1"))[0];
			Assert.Equal("スライム", hit.Item2);
			InRange(hit, PlayerAttack(actor), slime.def, Type(actor.battle_type, slime.battle_type) * 0.5f, false);
		}
	}
}
