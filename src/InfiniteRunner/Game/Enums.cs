/*
 * Declares the game's shared enums for boards, characters, currencies, run start and end,
 * sections, countdown and game state, power-ups, boosts, weapons and sound effects. Most number
 * implicitly from zero. Several end with a None or MaxValue member after the real choices.
 */
using UnityEngine;
using Animator = UnityEngine.Animator;
using UnityEngine.UI;

namespace InfiniteRunner.Game
{
	public enum BoardName	{Heaven, Hell, Flash, Freestyle, Avalanche, SkullBlack, SkullWhite, Butterfly, Smiley, Circuit, BioHazard, AbstractPurple, AbstractViolet, AbstractRed, Frozen }
	/// <summary>
	/// MaxValue follows Yeti, so its value, 8, equals the number of characters listed before it.
	/// </summary>
	public enum CharName 	{ Joey, Anuk, Amak, MissX, Luke, Shila, Dren, Yeti, MaxValue }

	/// <summary>
	/// Values start at 1, so the default Currencies value 0 matches no named member.
	/// </summary>
	public enum Currencies		{ coins = 1, skipass = 2 }
    public enum GameStartFrom       { Revive, Restart, Menu, Start }
    public enum GameOverType        { WallFlat, WallRound, Pit, Moving, Quit }
	public enum SectionType			{ Forest, Canyon, Lift, Village, Funpark, Cave }

	public enum CountdownState {Off, Ready, Steady, Go}
	public enum GameState { Inactive, MovingBehindPlayer, Countdown, StartAnimation, Active}
    public enum PowerUpTypes { CoinMagnet, DoubleCoin, ScoreMultiplier, Invincibility, None }
    	public enum BoostTypes 		{ SnowLineMomentum, SpeedIncrease, SpeedDecrease, None}
    public enum WeaponTypes { Snowgun, Snowcannon, Icebomb, None }

    public enum SoundEffects
    {
        ObjectHitVehicles,
        ObjectHitWood,
        ObjectHitMetal,
        ObjectHitWater,
        ObjectHitAbyssMale,
        ObjectHitAbyssFemale,
        CoinSoundEffect,
        magnetCollection,
        wingsCollection,
        doubleCoinCollection,
        doubleScoreCollection,
        SkipassSoundEffect,
        GameOverSoundEffect,
        GUIButtonAction,
        GUIButtonBack,
        GUINextButtonShop,
        GUIMenuBackgroundMusic,
        GUIButtonEquip,
        GUIButtonBuy,
        PowerUpUpgrade,
        CrowdMenu,
        CrowdGo,
        ChangeLane,
        /// <summary>
        /// The ramp-pipe sounds list characters in CharName order, so JoeyRampPipe (23) plus a
        /// CharName such as Dren (6) gives DrenRampPipe (29).
        /// </summary>
        JoeyRampPipe,
        AnukRampPipe,
        AmakRampPipe,
        MissxRampPipe,
        LukeRampPipe,
        ShilaRampPipe,
        DrenRampPipe,
        YetiRampPipe,
        JumpNormal,
        Land,
        GrindSnow,
        GrindNoSnow,
        RampUp,
        Ride,
        Duck,
        StartSceneWind,
        BoardDrop,
        Footsteps,
        HighscoreEffect,
        HighscoreCheering,
        None
    }
}
