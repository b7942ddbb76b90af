/*
 * Animates a cloud platform that can shrink once and disappear once. shrink swaps to a smaller
 * sprite and throws four particles outward, which slow down and fade over 15 steps. disappear
 * plays 11 steps of crumbling, switches off the collider partway through, and then hides the
 * cloud. A mine found by findSpikes under the cloud has its collider switched off until the cloud
 * is gone.
 */
using UnityEngine;

public class CloudPlatform : MonoBehaviour {
	
	SpriteRenderer sr;
	public Sprite[] sprites;
	Collider2D collider;
	
	public Sprite[] particleSprites;
	public GameObject[] particles;
	Vector2[] particleSpeeds;
	
	int disappearTimer;
	
	public bool hasShrunk;
	
	int shrunkTimer;
	
	GameObject spike;
	
	// Use this for initialization
	void Start () {
		sr = renderer as SpriteRenderer;
		collider = GetComponent<Collider2D>();

		for(int i=0; i< particles.Length;i++){
			particles[i].SetActive(false);
		}
		
		// Exactly four speeds exist, so the particles array must not hold more than four entries.
		particleSpeeds = new Vector2[4];
	}
	
	void FixedUpdate(){
		if(disappearTimer > 0){
			// Steps 1 to 21 show sprites 1 to 11 in turn: step 1 gives (1/2)+1 = 1, and step 21
			// gives 11. At step 22 the cloud is hidden.
			if(disappearTimer <= 21){
				
				sr.sprite = sprites[(disappearTimer/2) + 1];
				
				disappearTimer ++;
				// The collider goes away at step 8, partway through the crumble, so the dog drops
				// through before the animation ends.
				if(disappearTimer == 8){
					collider.enabled = false;
				}
				
			}else{
				// Re-enables the collider of a linked spike, which findSpikes turned off while the
				// cloud covered it.
				this.gameObject.SetActive(false);
				
				if(spike){
					spike.GetComponent<BoxCollider2D>().enabled = true;
				}
			}
		}
		
		if(shrunkTimer > 0){
			// For 15 steps each particle moves by its speed, keeps 95% of that speed, and takes
			// frame shrunkTimer/3, which runs from 0 to 5. The particles are hidden at step 16.
			if(shrunkTimer <= 15){
				for(int i=0;i<particles.Length;i++){
					
					particles[i].transform.Translate(particleSpeeds[i]);
					
					particleSpeeds[i] *= 0.95f;
					
					SpriteRenderer ssr = particles[i].renderer as SpriteRenderer;
					ssr.sprite = particleSprites[shrunkTimer / 3];
				}
			}else if(shrunkTimer == 16){
				for(int i=0;i<particles.Length;i++){
					particles[i].SetActive(false);
				}
			}
		
			shrunkTimer ++;
		}
	}
	
	public void disappear(){
		// Only the first call starts the crumble, and later calls are ignored.
		if(disappearTimer == 0){
			disappearTimer = 1;
			
			// Zeroing shrunkTimer stops any particle update that is still running.
			shrunkTimer = 0;
		}
	}
	
	public void shrink(){
		// hasShrunk makes this happen once per cloud.
		if(!hasShrunk){
				
			hasShrunk = true;
			shrunkTimer = 1;
			sr.sprite = sprites[1];
			
			for(int i = 0; i < particles.Length; i++){
				particles[i].SetActive(true);
			}
			
			// Particle 0 heads toward negative x and particle 1 toward positive x. Particle 2
			// heads toward negative y and particle 3 toward positive y. Each has a random sideways
			// component of up to 0.4.
			particleSpeeds[0] = new Vector2(Random.Range(-0.3f,-0.6f),Random.Range(-0.4f,0.4f));
			particleSpeeds[1] = new Vector2(Random.Range(0.3f,0.6f),Random.Range(-0.4f,0.4f));
			particleSpeeds[2] = new Vector2(Random.Range(-0.4f,0.4f),Random.Range(-0.3f,-0.6f));
			particleSpeeds[3] = new Vector2(Random.Range(-0.4f,0.4f),Random.Range(0.3f,0.6f));
		}
	}
	
	/// <summary>
	/// Links each cloud in the level to a mine at the same grid point, and disables that mine's
	/// collider so it stays harmless while covered.
	/// </summary>
	public static void findSpikes(int indexLevel){
		for(int i=0; i < GameController.getLevel(indexLevel).clouds.Count;i++){
			
			for(int j=0; j < GameController.getLevel(indexLevel).mines.Count;j++){
				
				Vector2 minePos = GameController.getGridTilePosition(GameController.getLevel(indexLevel).mines[j].transform.position.x, GameController.getLevel(indexLevel).mines[j].transform.position.y);
				// A grid tile maps to world (x*20, -y*20), with rows growing downward, and the
				// floats are compared exactly, so the cloud must sit on the grid point. The break
				// keeps only the first matching mine.
				if(GameController.getLevel(indexLevel).clouds[i].transform.position.x == minePos.x*20.0f){
					if(GameController.getLevel(indexLevel).clouds[i].transform.position.y == -minePos.y*20.0f){
						GameController.getLevel(indexLevel).clouds[i].spike = GameController.getLevel(indexLevel).mines[j];
						GameController.getLevel(indexLevel).mines[j].GetComponent<Collider2D>().enabled = false;
						break;
					}
				}
				
			}
			
		}
	}
}
