/*
 * Builds and streams a ten-segment PVP track. Build resets pools and fragment data, picks the
 * segment ids, loads the shared scenery list and builds the environment, then Start launches
 * Generator. Generator keeps floor tiles placed up to ten tiles ahead of the hero. At each segment
 * boundary it shifts the offset by 210 and re-enables scenery and obstacles, whose layout comes
 * from LevelFragment by group id. Stop ends the runner and returns pooled objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**PVP模式的生成器
 * 类似PassGenerator
 */
public  class PVPGenerator{
	
	private static PVPGenerator instance;

    public static PVPGenerator Instance {
		get
		{
			if (instance == null){
				instance = new PVPGenerator();
			}
			return instance;
		}
	}	

	/// <summary>
	/// Tiles are 10 units long. halfSize rounds the hero's z to the nearest tile: z 14 gives
	/// (14+5)/10 = 1, and z 15 gives 2.
	/// </summary>
	private float meshSize = 10f;
	private float halfSize = 5f;

	private int curIndex;

	private int checkDis = 10;

	private bool canGeneratorOBS = false;
	private bool canGeneratorEnv = true;

	//当前段落
	private int curFragment;

	//每段的公共物件数量
	private int evnFragmentNum;

	//公共物件总数
	private int evnCommonCount;

	private int evnCommonIndex;

	//公共物件偏移
	private int offest;

	//回合数
	private int round;

    // 随机段落seg
    private int[] segData = new int[] { 500, 501, 502, 510, 511, 512, 513, 514, 520, 521, 522, 523, 524, 525, 530, 531, 532, 533 };

	public int[] fragmentArr = new int[10];

	private int sceneTypeID;
	/// <summary>
	/// 段落公共物件列表
	/// </summary>
	private List<Env> commonEnvList = new List<Env>();

	/// <summary>
	/// 建造
	/// </summary>
	/// <returns>返回信息</returns>
	public int Build(){
		
		  
		ObjectPool.Init();

		//段落配置初始化
		LevelFragment.Init();

		//创建关卡
		int value = LevelBuild();

		//创建环境
		Environment.Instance.BuildEnvironment(sceneTypeID);

		Start();
		return value;
	}

	/// <summary>
	/// 创建关卡布局
	/// </summary>
	/// <returns>返回战场长度</returns>
	private int LevelBuild(){
        // Integer Random.Range excludes its max, so segment 0 is 500 to 502, and the other nine
        // draw from segData index 3 onward.
        fragmentArr[0] = 500 + Random.Range(0, 3);
        for (int i = 1; i < fragmentArr.Length; i++)
        {
            fragmentArr[i] = segData[Random.Range(3, segData.Length)];
        }
		// Ten segments of 210 units give 2100.
		int len = fragmentArr.Length * 210;
		sceneTypeID = 1;
		string evnStr = Resources.Load<TextAsset>("Scene/Environments/Env/env_" + sceneTypeID + "00").text;
        ArrayList arr = (ArrayList)MiniJSON.jsonDecode(evnStr);

		evnCommonCount = arr.Count;

		evnFragmentNum = evnCommonCount / fragmentArr.Length;

		//公共物件初始化
		commonEnvList.Clear();
		for(int i=0; i < arr.Count; i++){
            // Each entry splits on & into a name, two floats and an int for Env; a short or
            // non-numeric entry throws here.
            string[] temp = arr[i].ToString().Split('&');
			commonEnvList.Add(new Env(temp[0], float.Parse(temp[1]), float.Parse(temp[2]), int.Parse(temp[3]))); 	
		}
		return len;
	}

	/// <summary>
	/// 开始生产
	/// </summary>
	void Start(){
		curIndex = evnCommonIndex = offest = round = curFragment =0;
		canGeneratorOBS = true;
		canGeneratorEnv = true;
		CoroutineRunner.StartGameRunner(Generator());
	}

	/// <summary>
	/// 生产器主体
	/// </summary>
	/// <returns>The generator.</returns>
	IEnumerator Generator(){
		while (true){
			yield return 1;
			int heroIndex = (int)((HeroAgent.heroPos.z + halfSize) / meshSize);
			if(curIndex - heroIndex < checkDis){
				EnvGenerator();
				ObstaclesGenerator();
				curIndex++;
				//生成完一段，段落计算+1，位置向前
				if((curIndex+1) % 21 == 0){
					Debug.Log("new stage:" + heroIndex);
					curFragment++;
					offest += 210;
					canGeneratorEnv = true;
					canGeneratorOBS = true;
				}
			}
		}
	}

	/// <summary>
	/// 环境生产
	/// </summary>
	private void EnvGenerator(){
		float value = curIndex * meshSize;
		GameObject obj = null;
		if((curIndex+1) % 21 == 0){
			obj = ObjectPool.GetEnvObj("floor_" + sceneTypeID + "01");
		}else{
			obj = ObjectPool.GetEnvObj("floor_" + sceneTypeID + "00"); 
		}
		obj.transform.localPosition = new Vector3(0, 0, value);

		//如果是新段落的公共物件生成
		if(!canGeneratorEnv)
			return;
		
		// While enabled, each tile places the next evnFragmentNum scenery entries at the current
		// offset. Wrapping the list turns scenery off until the next segment; 50 entries give
		// slices of 5, and fewer than ten give 0.
		for(int i = 0; i < evnFragmentNum; i++){
			Env env = commonEnvList[evnCommonIndex];
			obj = ObjectPool.GetEnvObj(env.name);
			obj.transform.localPosition = new Vector3(env.x, 0, env.z + offest);
			obj.transform.localRotation = Quaternion.Euler(new Vector3(0, env.angle, 0));

			evnCommonIndex++;
			//如果瓶子吃过1轮，那么就不生成公共类
			if(evnCommonIndex >= evnCommonCount){
				round++;
				evnCommonIndex = 0;
				canGeneratorEnv = false;
			}
		}
	}

	/// <summary>
	/// 障碍物生产
	/// </summary>
	private void ObstaclesGenerator(){
		if(!canGeneratorOBS)
			return;
		
		// The flag is cleared before the bounds check, so each segment places obstacles once and
		// segments past fragmentArr place none.
		canGeneratorOBS = false;

		Debug.Log(" curFragment:" + curFragment);

		if(curFragment >= fragmentArr.Length)
			return;
		
		int groupID = fragmentArr[curFragment];

		List<Obs> obsList = LevelFragment.GetFragment(groupID);

		foreach(Obs obs in obsList){
			GameObject obj = ObjectPool.GetObsObj(obs.name);
			// obs.lane indexes GameAttribute.lanePos, and z is shifted by the segment offset.
			obj.transform.position = new Vector3(GameAttribute.lanePos[obs.lane], obs.posY, obs.posZ + offest);
		}
	}

	
	private int RandomObs(int type){
		int[] groupArr = LevelFragment.GetFragmentGroupByType(type);
		int groupID = groupArr[Random.Range(0, groupArr.Length)];
		return groupID;
	}

	public void Stop(){
		CoroutineRunner.StopGameRunner();
		ObjectPool.RecoveryAll();
	}
}
