/*
 * Static helpers that load prefabs, sprites and materials from Unity Resources by fixed or
 * formatted paths, such as "Bullet/3" or "Header/7". Every property and method calls
 * Resources.Load on each use and returns whatever it finds. A few apply fallbacks first: low
 * cannon types, a range of prop types, and unparsable or zero header IDs are mapped to other
 * assets.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourcesManager
{
	public static GameObject LoadQuadPrefab()
	{
        return Resources.Load("Quad") as GameObject;
	}


    /// <summary>
    /// Tries one path per FishMaterialType value below Max, built as FishMaterialPath + type + "/"
    /// + enum name, and skips any that fail to load. The list can therefore be empty, and an
    /// entry's index need not match its enum value.
    /// </summary>
    public static List<Material> LoadFishMaterial(int type)
    {
        List<Material> mas = new List<Material>();
        for (int i = 0; i < (int)FishMaterialType.Max; ++i)
        {
            string path = ConfigManager.GameConfig.FishMaterialPath + type.ToString() + "/" + ((FishMaterialType)i).ToString();
            Material ma = Resources.Load<Material>(path);
            if (ma != null)
            {
                mas.Add(ma);
            }
        }
        return mas;
    }

	public static GameObject GetBulletPrefab(int type)
	{
		string path = string.Format("Bullet/{0}", type);
        return Resources.Load(path) as GameObject;
	}
	
	public static GameObject GetCannonPrefab(int type)
	{
		string path = string.Format("Cannon/{0}", type);
        return Resources.Load(path) as GameObject;
	}

	/// <summary>
	/// Each get loads the prefab again through Resources.Load.
	/// </summary>
	public static GameObject BubblePrefab
	{
		get
        {
            return Resources.Load("Parts/Bubble") as GameObject;
        }
	}

	public static GameObject ScorePrefab
	{
		get
        {
            return Resources.Load("Parts/Score") as GameObject;
        }
	}

	public static GameObject CannonFirePrefab
	{
		get
        {
            return Resources.Load("Parts/CannonFire") as GameObject;
        }
	}

	public static GameObject TargetPrefab
	{
		get
        {
            return Resources.Load("Parts/Target") as GameObject;
        }
	}

	public static GameObject DotPrefab
	{
		get
        {
            return Resources.Load("Parts/Dot") as GameObject;
        }
	}

	/// <summary>
	/// Types up to 2 share gun sprite 9 and the "base" platform, while higher types use their own
	/// gun number with the "super" platform. For example, type 1 loads "Cannon/Gun/9" and type 5
	/// loads "Cannon/Gun/5".
	/// </summary>
	public static void LoadCannonSprite(int type, out Sprite gun, out Sprite platform)
	{
        int gunType = type;
        if (type <= 2)
        {
            gunType = 9;
        }
		gun = Resources.Load<Sprite>(string.Format("Cannon/Gun/{0}", gunType));
        if (type <= 2)
        {
            platform = Resources.Load<Sprite>("Cannon/Platform/base");
        }
        else
        {
            platform = Resources.Load<Sprite>("Cannon/Platform/super");
        }
    }
    public static Sprite LoadGunSprite(int type)
    {
        return Resources.Load<Sprite>(string.Format("Cannon/Gun/{0}", type));
    }

	public static GameObject LoadDropitemPrefab(DropTypeEnum type)
	{
		string path = string.Format("Drop/{0}", (int)type);
		return Resources.Load(path) as GameObject;
	}

	public static GameObject LightningPrefab
	{
		get
        {
            return Resources.Load("Parts/Lightning") as GameObject;
        }
	}

	public static GameObject LightningPotPrefab
	{
		get
        {
            return Resources.Load("Parts/lightning_point") as GameObject;
        }
	}

	public static Sprite LoadPropsSprite(int type)
	{
		//20151123 降级兼容客户端
		if(type>=100&&type <= 124){
			type=100;
		}
        return Resources.Load<Sprite>(string.Format("Props/{0}", type));
    }

	public static Sprite LoadFragmentSprite()
	{
		return Resources.Load<Sprite>("Fragment/1");
	}

	public static Sprite LoadGiftSprite(int type)
	{
        return Resources.Load<Sprite>(string.Format("Gift/{0}", type));
    }

	public static GameObject BagItemPrefab
	{
		get
        {
            return Resources.Load("Props/BagItem") as GameObject;
        }
	}

	public static GameObject MessageBoxPrefab
	{
		get
        {
            return Resources.Load("Parts/MessageBox") as GameObject;
        }
	}

	public static GameObject RewardPrefab
	{
		get
        {
			return Resources.Load("Parts/Reward") as GameObject;
        }
	}

	public static Sprite HeaderSprite
	{
		get
        {
			int id = ConfigManager.GameConfig.DefaultHeaderID;
            // TryParse writes 0 to id when it fails, so the default is assigned again after a
            // failed parse. An avatar of "7" loads "Header/7".
            if (!int.TryParse(Global.Instance.PlayerInfo.avatar, out id))
            {
                id = ConfigManager.GameConfig.DefaultHeaderID;
            }
            return Resources.Load<Sprite>(string.Format("Header/{0}", id));
        }
	}

    public static Sprite GetHeaderSprite(int id)
    {
        // An id of 0 selects the configured default header.
        if (id == 0)
        {
            id = ConfigManager.GameConfig.DefaultHeaderID;
        }
        return Resources.Load<Sprite>(string.Format("Header/{0}", id));
    }
}
