/*
 * Each time it is enabled, this calls Environment.CastTornado and spawns one tornado at this
 * object's position. The tornado's x comes from a randomly chosen krinkle position reported by the
 * parent's KingAI.
 */
using UnityEngine;

public class WindController : MonoBehaviour
{
    public GameObject tornado;

    private KingAI ai;

    private Vector3[] krinklesPositions;

    private Vector3 windRelativePosition;

    void Awake()
    {
        this.ai = this.transform.parent.GetComponent<KingAI>();
    }

    void OnEnable ()
	{
		Environment.CastTornado();

	    this.krinklesPositions = this.ai.KrinklesPositions;
	    this.InstantiateTornado();
	}

    private void InstantiateTornado()
	{
		// An empty position array makes the index access throw.
		int index = Random.Range(0, krinklesPositions.Length);

		this.windRelativePosition = this.transform.position;
		this.windRelativePosition.x = this.krinklesPositions[index].x;

		GameObject.Instantiate(this.tornado, this.windRelativePosition, this.tornado.transform.localRotation);
	}
}
