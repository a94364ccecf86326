/*
 * Steers a 2D arm of Bone and Joint children by cyclic coordinate descent. Each joint is rotated
 * about z so m_Effector turns toward target, or toward idleTarget when target is null. FixedUpdate
 * runs IK only while every bone is finished and uncollapsed. DeployArms and RetractArm inflate or
 * collapse bones one at a time, then notify the magnet. SetCaptured makes a caught collider ignore
 * the manager's colliders, clears target and retracts. Awake reads colliders under _armManager, so
 * SetManager must run before Awake.
 */
using System.Collections;
using UnityEngine;

public class IKTest : MonoBehaviour {
	public Transform target;
	ArmManager _armManager;
	Joint[] _joints;
	Transform[] _jointTransforms;
	Collider[] _colliders;
	public ArmGrabber _armGrabber;
	public Transform m_Effector;
	public bool UpperArm = true;


	public Transform idleTarget;
	public Transform idleTargetHolder;

	Bone[] _bones;

	Magnet _magnet;

	void Awake(){
		_bones = GetComponentsInChildren<Bone>();
		_joints = GetComponentsInChildren<Joint>();
		_colliders = _armManager.GetComponentsInChildren<Collider>();
	}

	void OnEnable(){
		// Without a grabber, OnEnable stops here and _magnet and _jointTransforms stay unset,
		// though FixedUpdate, setParentDamagable and the coroutines read them.
		if( _armGrabber == null ) {
			return;
		}
		_armGrabber._arm = this;


		_magnet = gameObject.GetComponentInChildren<Magnet>();
		_magnet._ikTest = this;

		// Kept index-aligned with _joints so ComputeIK can pair each transform with its
		// minMaxLimit.
		_jointTransforms = new Transform[_joints.Length];
		for(int i = 0; i < _joints.Length; i++){
			_jointTransforms[i] = _joints[i].transform;
		}


		exSprite[] spr = GetComponentsInChildren<exSprite>();
		foreach(exSprite s in spr)
		{
			// Checks run in order, so a name containing both Bone and Joint takes the Bone depth;
			// END must match exactly.
			if(s.name.Contains("Bone"))
			{
				Vector3 p = s.transform.position;
				p.z = LayerManager._3;
				s.transform.position = p;
			}
			
			else if(s.name.Contains("Joint"))
			{
				Vector3 p = s.transform.position;
				p.z = LayerManager._3_5;
				s.transform.position = p;
			}
			
			else if(s.name == "END")
			{
				Vector3 p = s.transform.position;
				p.z = LayerManager._2;
				s.transform.position = p;
			}
		}
		
	}

	bool IsReadyToIK(){

		// True only when every bone is finished and none is collapsed; with no bones it is true.
		for(int i = _bones.Length - 1; i >= 0; --i){
            Bone bone = _bones[i];
			if(!bone.IsFinished() || bone.IsCollapsed()){
                return false;
            }
        }

		return true;
	}
	
	public void setParentDamagable(Damagable dam){
        //Add Damagable to all bone colliders so they can interact with weapons
        for (int i = 0; i < _bones.Length; i++) 
		{
			Bone bone = _bones[i];
			// Each call adds another bubbler per bone, aimed at dam.
			DamagableBubbler bubbler = bone.gameObject.AddComponent<DamagableBubbler>(); 
			bubbler.setTarget(dam);
        }

		//Magnet can be trigger collider, if it's not off, we damage it too
		if(!_magnet.GetComponent<Collider>().isTrigger)
		{
			DamagableBubbler magnetBubbler = _magnet.gameObject.AddComponent<DamagableBubbler>(); 
			magnetBubbler.setTarget(dam);
		}

	}

	/// <summary>
	/// Returns the opposite of IsRetracted: true while any bone is unfinished or not collapsed.
	/// </summary>
	public bool IsRetracting() {

		for(int i = _bones.Length - 1; i >= 0; --i){
			Bone bone = _bones[i];
			if(!bone.IsFinished() || !bone.IsCollapsed()){
				return true;
			}
		}

		return false;
	}

	public bool IsRetracted() {
		
		for(int i = _bones.Length - 1; i >= 0; --i){
			Bone bone = _bones[i];
			if(!bone.IsFinished() || !bone.IsCollapsed()){
				return false;
			}
		}

		return true;
	}

	float tick = .001f;
	float tickElapsed = 0f;

	void FixedUpdate ()
	{
		// tickElapsed is reset and then raised by fixedDeltaTime in the same step, so after the
		// first step IK runs every step whose fixedDeltaTime exceeds 0.001.
		if(tickElapsed > tick && IsReadyToIK())
		{
			if(target != null)
			{
				Vector3 normArmTarget = (target.position - m_Effector.position).normalized;
				// Aims at a point 2 units from the effector toward the target: effector (0, 0) and
				// target (10, 0) give (2, 0).
				Vector3 armTarget = m_Effector.position + (normArmTarget * 2);
	            ComputeIK(armTarget);
			}
			else
			{
				Vector3 normArmTarget = (idleTarget.position - m_Effector.position).normalized;
				Vector3 armTarget = m_Effector.position + (normArmTarget * 2);
				ComputeIK(armTarget);

			}

			tickElapsed = 0f;
		}
		
		tickElapsed += Time.fixedDeltaTime;
    }

	bool ComputeIK(Vector3 end)
	{
		// The effector position is re-read for each joint, since rotating an earlier joint moves
		// it; only x and y are used.
		for(int i = 0; i < _jointTransforms.Length; i++){
			CCD_Ik(_jointTransforms[i], 0f,
			       new Vector2(m_Effector.position.x, m_Effector.position.y),
			       new Vector2(end.x, end.y),
			       _joints[i].minMaxLimit);
		}
		return true;
	}

	private void CCD_Ik(Transform jointTrans, float length,
	                 Vector2 effector, Vector2 target,
	                 Vector2 minMaxAngle){
		//rotation
		Vector2 transform_pos = new Vector2(jointTrans.position.x, jointTrans.position.y);
		float effector_vectorX = effector.x - transform_pos.x;
		float effector_vectorY = effector.y - transform_pos.y;
		float effector_vectorL = Mathf.Sqrt(effector_vectorX * effector_vectorX + effector_vectorY * effector_vectorY);
		
		float target_vectorX = target.x - transform_pos.x;
		float target_vectorY = target.y - transform_pos.y;
		float target_vectorL = Mathf.Sqrt(target_vectorX * target_vectorX + target_vectorY * target_vectorY);
		
		float dotProduct, crossProduct;
		float lengthProduct = effector_vectorL * target_vectorL;
		// The normalised dot gives the cosine and the 2D cross gives the sign: joint (0, 0),
		// effector (1, 0) and target (0, 1) give dot 0 and cross 1, so the angle is +π/2, a 90°
		// turn.
		dotProduct = (effector_vectorX * target_vectorX + effector_vectorY * target_vectorY) / lengthProduct;
		crossProduct = (effector_vectorX * target_vectorY - effector_vectorY * target_vectorX) / lengthProduct;
		
		float angle;
		
		//clamp for acos
		angle = Mathf.Acos(Mathf.Max(-1, Mathf.Min(1, dotProduct)));
		if(crossProduct < 0) {
			angle = -angle;
		}
		
		Vector3 targetEulerAngle = jointTrans.localEulerAngles;
		// Adds the angle to the current local z in radians, wraps it into [-π, π] and converts
		// back to degrees; the rotation is written only if it changed.
		float z = SimplifyAngle(targetEulerAngle.z * Mathf.Deg2Rad + angle) * Mathf.Rad2Deg;
		if (!Mathf.Approximately(targetEulerAngle.z, z))
		{
			targetEulerAngle.z = z;
			jointTrans.localRotation = Quaternion.Euler(targetEulerAngle);
		}
		
	}

	float SimplifyAngle(float angle){
		// C# % keeps the dividend's sign, so the result lies in (-2π, 2π) before folding: 4 rad
		// becomes about -2.28.
		float newAngle = angle % (2 * Mathf.PI);
		if(newAngle < -Mathf.PI){
			newAngle += 2 * Mathf.PI;
		}
		else if(newAngle > Mathf.PI){
			newAngle -=2 * Mathf.PI;
		}

		return newAngle;
	}

    public void DeployArms()
    {
        StartCoroutine(DeployArmsCoroutine());
    }

	public void RetractArm()
	{
		if(!IsRetracted()){
			StartCoroutine(RetractArmsCoroutine());
		}
	}

	public Magnet GetMagnet(){
		return _magnet;
	}

	IEnumerator RetractArmsCoroutine()
	{
		// A trigger magnet's collider stays off from the start of retraction until
		// DeployArmsCoroutine has inflated every bone.
		if(_magnet.GetComponent<Collider>().isTrigger){
			_magnet.GetComponent<Collider>().enabled = false;
		}

		for(int i = _bones.Length -1; i >= 0; --i){
			Bone bone = _bones[i];
			
			bone.CollapseBone();
			
			while(!bone.IsFinished())
			{
				yield return null;
			}
			
			yield return null;
		}

		_magnet.OnRetracted();
	}

    IEnumerator DeployArmsCoroutine()
	{
		for(int i = _bones.Length -1; i >= 0; --i){
			Bone bone = _bones[i];
			
			bone.InflateBone();
			
			while(!bone.IsFinished())
			{
				yield return null;
			}
			
			yield return null;
		}

		if(_magnet.GetComponent<Collider>().isTrigger){
			_magnet.GetComponent<Collider>().enabled = true;
		}

		_magnet.OnExtended();
	}

	void  OnDrawGizmos(){
	}

	public void SetCaptured(Collider collider)
	{
		for(int i = 0; i < _colliders.Length; i++){
			Physics.IgnoreCollision(collider, _colliders[i]);
		}
		
		CapturedLogic();
	}

	protected virtual void CapturedLogic(){
		target = null;

		RetractArm();

		
	}

	public Transform GetCapturedTarget(){
		return _magnet.GetCurrent();
	}

	public void ReleaseCapturedTarget(){
		_magnet.ReleaseCurrent();
	}

	public void SetManager(ArmManager manager){
		_armManager = manager;
	}

	public ArmManager GetManager(){
		return _armManager;
	}


	void DrawLines(Vector3 pos, Vector2 minMax){
		float x = pos.x + 100 * Mathf.Cos(Mathf.Deg2Rad * (minMax.x + 90));
		float y = pos.y + 100 * Mathf.Sin(Mathf.Deg2Rad * (minMax.x + 90));

		float x1 = pos.x + 100 * Mathf.Cos(Mathf.Deg2Rad * (minMax.y + 90));
		float y1 = pos.y + 100 * Mathf.Sin(Mathf.Deg2Rad * (minMax.y + 90));

		Debug.DrawLine(pos, new Vector3(x, y, pos.z), Color.red);
		Debug.DrawLine(pos, new Vector3(x1, y1, pos.z), Color.blue);
	}



}
