/*
 * Holds one mission's goal and progress and serialises it. Generate turns a numeric id into a goal
 * by cycling through a fixed catalogue and scaling by round; UpdateData records progress and
 * detects completion; ResetCurrentData clears progress only; ToJson and FromJson save and restore
 * every field. Each change raises its own event after the fields are set, so listeners can tell a
 * new mission from a loaded one, a progress step, a completion and a reset.
 */
using System;
using LitJson;

namespace PririRix.TwoForTwo
{
    /// <summary>
    /// The current mission and its progress. MissionsManager keeps one instance and refills it
    /// with Generate or FromJson; Id -1 means no mission yet.
    /// </summary>
    public class Mission
    {
        /// <summary>
        /// One catalogue entry: type, Var1, Var2, target, reward in stars.
        /// </summary>
        private struct Entry
        {
            public MissionType Type;
            public int Var1, Var2, Target, Reward;

            public Entry(MissionType type, int var1, int var2, int target, int reward)
            {
                Type = type;
                Var1 = var1;
                Var2 = var2;
                Target = target;
                Reward = reward;
            }
        }

        // Ids past the end repeat the list with the targets and rewards multiplied by the round,
        // so mission 11 is mission 0 with twice the target.
        private static readonly Entry[] Catalogue =
        {
            new Entry(MissionType.MatchDotsInTotal, 8, 0, 20, 20),
            new Entry(MissionType.CollectCoinsInTotal, 0, 0, 10, 20),
            new Entry(MissionType.UseBoostersInTotal, 0, 0, 3, 25),
            new Entry(MissionType.ConnectPointsInOneLine, 5, 0, 3, 25),
            new Entry(MissionType.Play3x3Mode, 0, 0, 10, 30),
            new Entry(MissionType.MatchDotsIn1Run, 16, 0, 10, 30),
            new Entry(MissionType.UseHammerPowerUp, 0, 0, 2, 30),
            new Entry(MissionType.CollectCoinsIn1Run, 0, 0, 5, 35),
            new Entry(MissionType.MatchDotsInOneLine, 4, 4, 1, 35),
            new Entry(MissionType.UseBoostersIn1Run, 0, 0, 2, 40),
            new Entry(MissionType.UseNewSkin, 0, 0, 1, 40)
        };

        public event Action<Mission> OnNewGenerated;
        public event Action<Mission> OnLoadFromJson;
        public event Action<Mission> OnUpdateCurrent;
        public event Action<Mission> OnCompleted;
        public event Action<Mission> OnReset;

        public int Id { get; private set; }
        public MissionType Type { get; private set; }
        public int Var1 { get; private set; }
        public int Var2 { get; private set; }
        public int Current { get; private set; }
        public int Target { get; private set; }
        public int Reward { get; private set; }

        public Mission()
        {
            Id = -1;
        }

        /// <summary>
        /// A fresh mission has Current and Target both 0, and the Id check keeps it from counting
        /// as complete.
        /// </summary>
        public bool IsCompleted { get { return Id != -1 && Current >= Target; } }

        /// <summary>
        /// A zero target gives 0 instead of dividing by zero; Current 3 of Target 6 gives 0.5, and
        /// UpdateData's cap keeps it at most 1 unless loaded data says otherwise.
        /// </summary>
        public float NormalizeProgress { get { return Target > 0 ? (float)Current / Target : 0f; } }

        /// <summary>
        /// The goal in English, for analytics.
        /// </summary>
        public string EngDescription
        {
            get
            {
                switch (Type)
                {
                    case MissionType.CollectCoinsInTotal: return "Collect " + Target + " coins";
                    case MissionType.CollectCoinsIn1Run: return "Collect " + Target + " coins in one game";
                    case MissionType.MatchDotsInTotal: return "Make " + Var1 + " " + Target + " times";
                    case MissionType.MatchDotsIn1Run: return "Make " + Var1 + " " + Target + " times in one game";
                    case MissionType.ConnectPointsInOneLine: return "Connect " + Var1 + " dots in one line " + Target + " times";
                    // Var2 comes before Var1 here; the catalogue entry 4, 4 reads "Connect 4 dots
                    // of 4 in one line".
                    case MissionType.MatchDotsInOneLine: return "Connect " + Var2 + " dots of " + Var1 + " in one line";
                    case MissionType.UseBoostersInTotal: return "Use " + Target + " boosters";
                    case MissionType.UseBoostersIn1Run: return "Use " + Target + " boosters in one game";
                    case MissionType.UseHammerPowerUp: return "Use the hammer " + Target + " times";
                    case MissionType.UseNewSkin: return "Use a new skin";
                    // Play3x3Mode and any type without a case fall to this default.
                    default: return "Make " + Target + " matches in the 3x3 mode";
                }
            }
        }

        public void Generate(int id)
        {
            // id must not be negative, since C# remainder keeps the sign and -1 would give index
            // -1. With 11 entries, id 13 picks entry 2 in round 2.
            Entry entry = Catalogue[id % Catalogue.Length];
            int round = id / Catalogue.Length + 1;

            Id = id;
            Type = entry.Type;
            Var1 = entry.Var1;
            Var2 = entry.Var2;
            // A one-step mission stays at one step in every round.
            Target = entry.Target == 1 ? 1 : entry.Target * round;
            // Rewards always scale: id 13 pays 25 × 2 = 50, and id 21 (UseNewSkin, round 2) pays
            // 80 for the same single step.
            Reward = entry.Reward * round;
            Current = 0;

            OnNewGenerated?.Invoke(this);
        }

        /// <summary>
        /// Progress stops at the target, and OnCompleted fires once, when it is first reached.
        /// </summary>
        public void UpdateData(int current)
        {
            // Completion is compared before and after this call, so only a call that lifts Current
            // from below the target up to it raises OnCompleted.
            bool wasCompleted = IsCompleted;
            // Capped but not floored: with target 6, a value of 9 stores 6, and a value lower than
            // before lowers Current.
            Current = Math.Min(current, Target);

            OnUpdateCurrent?.Invoke(this);

            if (!wasCompleted && IsCompleted)
            {
                OnCompleted?.Invoke(this);
            }
        }

        public void ResetCurrentData()
        {
            // Id, goal and reward stay; only progress returns to 0, so a completed mission becomes
            // incomplete again.
            Current = 0;
            OnReset?.Invoke(this);
        }

        public string ToJson()
        {
            JsonData data = new JsonData();
            data["id"] = Id;
            // The type is saved as its int value, so reordering MissionType changes what saved
            // missions load as.
            data["type"] = (int)Type;
            data["var1"] = Var1;
            data["var2"] = Var2;
            data["current"] = Current;
            data["target"] = Target;
            data["reward"] = Reward;
            return data.ToJson();
        }

        public void FromJson(string json)
        {
            JsonData data = JsonMapper.ToObject(json);
            // Reads back exactly the keys ToJson writes, with no clamping or catalogue check, so
            // the saved target and reward win over what Generate would give for the same id.
            Id = (int)data["id"];
            Type = (MissionType)(int)data["type"];
            Var1 = (int)data["var1"];
            Var2 = (int)data["var2"];
            Current = (int)data["current"];
            Target = (int)data["target"];
            Reward = (int)data["reward"];

            // Raises OnLoadFromJson rather than OnNewGenerated, even when the loaded mission has
            // just been made.
            OnLoadFromJson?.Invoke(this);
        }
    }
}
