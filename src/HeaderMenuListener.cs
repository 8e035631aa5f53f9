/*
 * Shows the coin and golden-punch counts in a header. Coin changes are animated in one of two
 * ways. The first is a lerp that Update advances while startLerp is set, moving from prvCoins to
 * coinsToUpdate. The second is a typewriter coroutine that steps the shown number by one per tick.
 * In menu scenes Start counts the coins up from zero, and skipEnabled stops OnEnable from
 * overwriting the text until that count-up finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class HeaderMenuListener : MonoBehaviour
{
    public TextMeshProUGUI coinsText, goldenPunchesTxt;
    public float speed = .5f, typeWriterSpeed = .125f;

    int prevCoins, currCoins;

    bool startLerp;
    float coinsToUpdate, prvCoins, interPolate;
    public bool useSpeed;
    bool skipEnabled;

    Coroutine typeWriterCoroutine;

    /// <summary>
    /// Only the first instance to wake is kept; later ones leave the static reference alone.
    /// </summary>
    public static HeaderMenuListener instance;

    private void Awake()
	{
        if (instance == null)
        {
            instance = this;
        }
	}

	private void OnEnable()
	{
        UpdateGoldenPunches();

        // skipEnabled is false on the first enable, because Start has not run yet, so the text is
        // always filled in once.
        if (skipEnabled)
			return;

        currCoins = GameConstants.GetCoins();
        coinsText.text = currCoins.ToString();
	}

	private void Start()
	{
        // Level scenes show the count as it is, with no count-up.
        if (SceneManager.GetActiveScene().buildIndex >= GameConstants.levelStartIndex)
        {
            skipEnabled = false;
            return;
		}

        skipEnabled = true;

        currCoins = GameConstants.GetCoins();
        UpdateCoins();
    }

	private void Update()
	{
        if (startLerp)
		{
            // For example, with prvCoins 0, coinsToUpdate 100 and speed 0.5, the text reads about
            // 50 after one second of scaled time and settles on 100 after two.
            int val = (int) Mathf.Lerp(prvCoins, coinsToUpdate, interPolate);
            coinsText.text = val.ToString();

            interPolate += speed * Time.deltaTime;

            if(interPolate >= 1)
            {
                interPolate = 0;
                startLerp = false;

                prevCoins = (int) coinsToUpdate;
                coinsText.text = prevCoins.ToString();

                skipEnabled = false;
            }
        }
	}

    public void UpdateGoldenPunches ()
	{
        goldenPunchesTxt.text = GameConstants.GetGoldenPunches().ToString();
	}

    public void UpdateCoins ()
	{
        coinsText.text = GameConstants.GetCoins().ToString();
        // Lerps toward the cached currCoins. prvCoins is not set here: Start lerps from 0, and
        // UpdateCoins(int) sets it to the count shown first.
        coinsToUpdate = currCoins;
        startLerp = true;
    }

    /// <summary>
    /// The useSpeed parameter shadows the field. When it is true, newCoinsAdded is the target
    /// total, and the lerp starts from the number currently shown, which int.Parse requires to be a
    /// plain integer.
    /// </summary>
    public void UpdateCoins (int newCoinsAdded, bool useSpeed)
	{
        if (useSpeed)
		{
            coinsToUpdate = newCoinsAdded;
            prvCoins = int.Parse(coinsText.text);
            startLerp = true;
            return;
		}

        UpdateCoins(newCoinsAdded);
    }
    
    public void UpdateCoins(int newCoinsAdded)
    {
        // The shown text is the start of the count and becomes 0 if it does not parse. The target
        // total comes from GameConstants.GetCoins.
        int.TryParse(coinsText.text, out prevCoins);

        currCoins = GameConstants.GetCoins();

        if (!useSpeed)
        {
            // The coroutine's first step runs inside StartCoroutine, so this final value is
            // replaced at once unless the two counts are equal.
            coinsText.text = GameConstants.GetCoins().ToString();

            // Stopping the earlier counter keeps two coroutines from writing the text in turn.
            if (typeWriterCoroutine != null)
                StopCoroutine(typeWriterCoroutine);

            typeWriterCoroutine = StartCoroutine(PlayText());
        }
        else
        {
            prvCoins = prevCoins;
            UpdateCoins();
        }
    }

    IEnumerator PlayText()
    {
        // For example, going from 40 to 43 gives lengthTxt 3 and shows 41, 42, 43. Going from 43
        // to 40 gives -3, and the second loop counts i down to -2. WaitForSeconds uses scaled
        // time, so a paused game halts the count.
        int lengthTxt = currCoins - prevCoins;

        if (prevCoins < currCoins)
        {
            for (int i = 0; i < lengthTxt; i++)
            {
                prevCoins++;

                coinsText.text = prevCoins.ToString();

                yield return new WaitForSeconds(typeWriterSpeed);
            }
        }
        else if (prevCoins > currCoins)
        {
            for (int i = 0; i > lengthTxt; i--)
            {
                prevCoins--;

                coinsText.text = prevCoins.ToString();

                yield return new WaitForSeconds(typeWriterSpeed);
            }
        }
        else
        {
            // Equal counts give lengthTxt 0, so this loop makes no steps.
            for (int i = 0; i < lengthTxt; i++)
            {
                prevCoins++;

                coinsText.text = prevCoins.ToString();

                yield return new WaitForSeconds(typeWriterSpeed);
            }
        }
    }
}
