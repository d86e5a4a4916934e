/*
 * Decides, shortly after a hireable creature spawns at full HP, whether it stays in the level, and
 * turns creatures into player pets. A creature the player already owns is removed; otherwise it
 * survives a random roll whose chance depends on whether the floor has reached minFloor. A
 * FileBasedPrefs counter per creature counts consecutive removals and is cleared on survival.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MercenaryController : MonoBehaviour
{
    public int minFloor = 5;
    [Range(0, 1)]
    public float chanceBeforeMinFloor = 0.05f;
    [Range(0, 1)]
    public float chanceAfterMinFloor = 0.30f;

    IEnumerator Start()
    {
        // Waits 0.1 s of game time, so the check runs after the spawn frame; a creature not at
        // full HP is left untouched.
        yield return new WaitForSeconds(0.1f);
        if (GetComponent<Creature>().FullHP)
        {
            //если есть - уничтожить
            bool needDestroy = false;
            if (((PlayerController)GameManager.Instance.playerChar.ctrl).HasPet(GetComponent<Creature>().creatureID)) //уже есть такой монстр
            {
                Debug.Log(gameObject.name + " is destroyed because already exist");
                needDestroy = true;
            }

            else if (GameManager.Instance.curDungLvl >= minFloor) //после порогового предела
            {
                var rnd = Random.value;
                if (rnd > chanceAfterMinFloor) //кинуть монетку - шанс выжить
                {
                    Debug.Log(gameObject.name + " is destroyed because haven't luck");
                    needDestroy = true;
                }
            }
            else //до порогового предела
            {
                float rnd = Random.value;
                // Below minFloor, a creature removed more than three times in a row survives
                // regardless of the roll. Counters 0 to 3 allow removal, so the fifth consecutive
                // spawn sees 4 and always stays unless the player already owns it.
                if (rnd > chanceBeforeMinFloor && (FileBasedPrefs.GetInt("mercenary_"+GetComponent<Creature>().creatureID, 0) <= 3)) //кинуть монетку - 5 % шанс выжить
                {
                    Debug.Log(gameObject.name + " is destroyed because haven't luck");
                    needDestroy = true;
                }
            }

            if (needDestroy)
            {
                FileBasedPrefs.SetInt("mercenary_" + GetComponent<Creature>().creatureID, FileBasedPrefs.GetInt("mercenary_" + GetComponent<Creature>().creatureID, 0) + 1);
                Destroy(gameObject);
                yield break;
            }
            else
            {
                FileBasedPrefs.SetInt("mercenary_" + GetComponent<Creature>().creatureID, 0);
                // Level is the floor rounded to the nearest multiple of 5, e.g. floor 7 gives 5,
                // floor 8 gives 10, floor 2 gives 0.
                GetComponent<Creature>().lvl = (int)RoundToFraction(GameManager.Instance.curDungLvl, 5.0f);
                GetComponent<Mob>().Init();
                // Rounds whatever price Init left to a multiple of 250, e.g. 620 becomes 500.
                GetComponent<Mob>().mobPrice = (int)RoundToFraction(GetComponent<Mob>().mobPrice, 250.0f);
                transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Math.Round sends halves to the even neighbour, so 2.5 parts becomes 2: a price of 625 rounds
    /// to 500, and 375 also rounds to 500.
    /// </summary>
    public static float RoundToFraction(float value, float fraction)
    {
        //Анализ:
        //value/factor: получаем количество дробей, содержащееся в значении
        //Округление для удаления любой дробной части и получения только целого количества кусков
        //Умножьте результат на вклад, чтобы получить обратно в единицах столбика

        return (float)System.Math.Round((value / fraction)) * fraction;
    }

    public static void SetAsMercenary(Creature hiringPet)
    {
        if (GameManager.Instance && GameManager.Instance.playerChar)
            ((PlayerController)GameManager.Instance.playerChar.ctrl).AddPet(hiringPet.gameObject);
        else 
            GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().AddPet(hiringPet.gameObject);
        hiringPet.gameObject.layer = LayerMask.NameToLayer("Pets");
        hiringPet.GetComponent<Rigidbody2D>().useAutoMass = true;
        //убираем прикреп к NPC
        if (hiringPet.GetComponentInChildren<UsableObject>())
            hiringPet.GetComponentInChildren<UsableObject>().gameObject.SetActive(false);
    }
}
