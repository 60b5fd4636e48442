/*
 * Holds one participant's identity, team, XP and round scores, and the entity it controls. init
 * sets the identity and copies the login nickname, XP and level only for the client. It then gives
 * every player a new placeholder car that becomes both its driving car and its current entity, and
 * registers the player with Game as the client or as another player.
 */
using UnityEngine;
namespace Martian{
	public class Player : MonoBehaviour {
		public bool isInCar;
		public bool isClient;
		public bool isBot;
		public bool reported;
		public bool savedClientXP;
		public string nickname = "";
		public string teamName = "";
		public int photonID;
		public int actorID;
		public int curXP;
		public int curLevel;
		public int flagsWon;
		public int killsWon;
		public int xpEarned;
		public int rankWon;
		public float damageRecord;
		public float timeOfLastActivity;
		public Soldier soldier;
		public NetPlayer netPlayer;
		public PlayerEntity curEntity;
		public mgCar drivingCar;

		public void init(bool isClient, int photonID, int actorID, string teamName, int carNum, bool isBot){
			this.isClient = isClient;
			this.photonID = photonID;
			this.actorID = actorID;
			this.teamName = teamName;
			this.isBot = isBot;
			if(isClient){
				nickname = phpLogin.formNickname;
				curXP = phpLogin.curXP;
				curLevel = phpLogin.curLevel;
			}
			netPlayer = GetComponent<NetPlayer>();
			// blank placeholder car, starting where its player is
			mgCar car = new GameObject("Car").AddComponent<mgCar>();
			car.transform.parent = transform;
			car.transform.position = transform.position;
			car.player = this;
			curEntity = drivingCar = car;
			isInCar = true;
			if(isClient){
				if(Game.s.carCam){
					Game.s.carCam.carTF = car.tf;
				}
				Game.s.client = this;
			}
			else{
				Game.s.addOtherPlayer(this);
			}
		}
		public void addXPearned(int xp){
			// xpEarned is the round's tally, cleared by resetAllPlayerBattleProps, while curXP
			// keeps growing: adding 20 to curXP 100 and xpEarned 5 gives 120 and 25.
			xpEarned += xp;
			curXP += xp;
		}
		public int getXPearned(){
			return xpEarned;
		}
	}
}
