using System;
using System.Collections;
using System.Collections.Generic;
using AthleteModel;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Creation pipeline for Athlete models, instances are spawned and set up, then optionally have images taken of them
/// </summary>
public class AthleteFactory : MonoBehaviour
{
    [SerializeField]
    Camera PoseCamera;
    [SerializeField]
    Light DefaultWrapLight;

    Light m_currentWrapLight;

    /// <summary>
    /// The wrap light used for rendering
    /// </summary>
    public Light WrapLight 
    { 
        get { return m_currentWrapLight == null ? DefaultWrapLight : m_currentWrapLight; }
        set { m_currentWrapLight = value; }
    }

    /// <summary>
    /// Should the opponent athlete use an alternative colour scheme
    /// </summary>
    public bool UseAlternateColorForOpponent { get; set; }

    /// <summary>
    /// Color map to be used when rendering athletes
    /// </summary>
    public ColorMap ColorMap
    {
        get { return m_colorMap; }
        set { m_colorMap = value; }
    }
    
    //Delegates

    /// <summary>
    /// Callback when an athlete is created
    /// </summary>
    /// <param name="model">The model that was created</param>
    public delegate void AthleteCreated(GameObject model);
    /// <summary>
    /// Callback when an image has been rendered
    /// </summary>
    public delegate void ImageRendered();

    //Animation state

    /// <summary>
    /// Array of animations state names to layer indexes
    /// </summary>
    public string[] AnimLayerNames;

    #region "Component Setup and Teardown"
    //Initialisation

    private void OnEnable()
    {
        //Hide the base wrap light
        if(DefaultWrapLight != null)
            DefaultWrapLight.cullingMask = 0;

        //Set up runtime state
        m_preloadedTextures = new List<Texture2D>();
        if (m_pendingImages == null)
            m_pendingImages = new Queue<AthleteImageConfig>();
        if (m_currentImage != null)
            m_currentImageCoroutine = StartCoroutine(TakeAthleteImageCoroutine());

        //First time, create our athlete resources
        if (m_athletePrefab == null)
        {
            m_athletePrefab = Resources.Load<GameObject>("AthleteModels/Athlete");
            m_blendShapeMap = Resources.Load<BlendShapeMap>("AthleteModels/AthleteShapeMap");
            if(m_colorMap == null)
                m_colorMap = Resources.Load<ColorMap>("AthleteModels/AthleteColorMap");
            m_poseMap = Resources.Load<PoseMap>("AthleteModels/AthletePoseMap");
            m_shapeOptions = new List<BlendShapeMap.BlendShapeOption>();
            if (m_blendShapeMap.Hair.Options != null)
                m_shapeOptions.AddRange(m_blendShapeMap.Hair.Options);
            if (m_blendShapeMap.Head.Options != null)
                m_shapeOptions.AddRange(m_blendShapeMap.Head.Options);
            if (m_blendShapeMap.Body.Options != null)
                m_shapeOptions.AddRange(m_blendShapeMap.Body.Options);
            if (m_blendShapeMap.Props.Options != null)
                m_shapeOptions.AddRange(m_blendShapeMap.Props.Options);
                
            m_spawnPos = new Vector3(1000, 1000, 1000);
            m_poseAthlete = Instantiate(m_athletePrefab, Vector3.zero, Quaternion.Euler(0, 180, 0)) as GameObject;
            m_poseAthlete.transform.SetParent(transform, false);
            m_poseAthleteComponent = m_poseAthlete.GetComponent<AthleteModelComponent>();
            m_poseAthleteRenderers = m_poseAthlete.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            m_poseHeadLocator = m_poseAthleteComponent.HeadLocator;
            m_poseHeadOffset = -m_poseHeadLocator.position;
            m_layerValues = new float[AnimLayerNames.Length];
        }
    }
    #endregion
    #region "Image Rendering Queue"
    private void Update()
    {
        if (m_currentImage == null && m_pendingImages.Count > 0)
        {
            m_currentImage = m_pendingImages.Dequeue();
            m_currentImageCoroutine = StartCoroutine(TakeAthleteImageCoroutine());
        }
    }
    #endregion

    #region "Texture Preloading"

    private Texture2D SafeLoadTextureResource(string resource)
    {
        //Get preloaded texture from database
        var texture = AppManager.DatabaseManager.AthleteTextureManager.LoadTextureFromBundle(resource);
        if (texture == null)
        {
            texture = Resources.Load<Texture2D>(resource);

            //If null, just return white
            if (texture == null)
                return Texture2D.whiteTexture;
        }
        return texture;
    }

    public void PreloadTeamResources(bool unloadResources = true)
    {
        m_preloadedTextures.Clear();

        if (unloadResources)
        {
            Resources.UnloadUnusedAssets();
        }

        var athletes = AppManager.User.Team.Athletes;

        //Team design
        var teamDesign = AppManager.User.TeamDesign;
        if (teamDesign >= 0 && teamDesign < ColorMap.TeamDesigns.Length)
        {
            m_preloadedTextures.Add(SafeLoadTextureResource(ColorMap.TeamDesigns[teamDesign].StripChannels));
            m_preloadedTextures.Add(SafeLoadTextureResource(ColorMap.TeamDesigns[teamDesign].PropStrip));
            m_preloadedTextures.Add(SafeLoadTextureResource(ColorMap.TeamDesigns[teamDesign].NumbersStrip));
        }

        for (int i = 0, count = athletes.Length; i < count; ++i)
        {
            if (athletes[i] == null)
                continue;

            var appearance = athletes[i].Appearance;

            //Appearance textures
            int skin = appearance.Textures[0];
            if (skin >= 0 && skin < ColorMap.SkinTints.Length)
            {
                m_preloadedTextures.Add(SafeLoadTextureResource(ColorMap.SkinTints[skin].BodyDiffTexture));
                m_preloadedTextures.Add(SafeLoadTextureResource(ColorMap.SkinTints[skin].HeadDiffTexture));
            }

            int eyebrows = appearance.Textures[2];
            if (eyebrows >= 0 && eyebrows < ColorMap.EyebrowTextures.Length)
                m_preloadedTextures.Add(SafeLoadTextureResource(ColorMap.EyebrowTextures[eyebrows]));
            int facialHair = appearance.Textures[1];
            if (facialHair >= 0 && facialHair < ColorMap.FacialHairTextures.Length)
                m_preloadedTextures.Add(SafeLoadTextureResource(ColorMap.FacialHairTextures[facialHair]));

            var face = appearance.Decals[0];
            if (face.Decal >= 0 && face.Decal < ColorMap.FaceDecals.Length)
            {
                var decal = ColorMap.FaceDecals[face.Decal];
                if (face.Texture >= 0 && face.Texture < decal.DecalTextures.Length)
                    m_preloadedTextures.Add(SafeLoadTextureResource(decal.DecalTextures[face.Texture].Texture));
            }

            var bodyTop = appearance.Decals[1];
            if (bodyTop.Decal >= 0 && bodyTop.Decal < ColorMap.BodyDecals.Length)
            {
                var decal = ColorMap.BodyDecals[bodyTop.Decal];
                if (bodyTop.Texture >= 0 && bodyTop.Texture < decal.DecalTextures.Length)
                    m_preloadedTextures.Add(SafeLoadTextureResource(decal.DecalTextures[bodyTop.Texture].Texture));
            }

            var bodyBottom = appearance.Decals[2];
            if (bodyBottom.Decal >= 0 && bodyBottom.Decal < ColorMap.BodyDecals.Length)
            {
                var decal = ColorMap.BodyDecals[bodyBottom.Decal];
                if (bodyBottom.Texture >= 0 && bodyBottom.Texture < decal.DecalTextures.Length)
                    m_preloadedTextures.Add(SafeLoadTextureResource(decal.DecalTextures[bodyBottom.Texture].Texture));
            }
        }
    }
    #endregion

    /// <summary>
    /// Create a RenderTexture based on parameters and image size
    /// <remarks>Texture scaled by userconfig and qualitymanager settings</remarks>
    /// </summary>
    /// <param name="image">Image to render to</param>
    /// <returns>Newly created RenderTexture</returns>
    public RenderTexture CreateAthleteTextureForImage(RawImage image)
    {
        return CreateAthleteTextureForImage(image, Vector2.left);
    }
    /// <summary>
    /// Overloaded version of the CreateAthleteTextureForImage function where the dimensions can be passed in.
    /// If they are negative the size is taken from the image, and if it is zero a default height is used.
    /// The resulting size is then scaled using the quality settings
    /// </summary>
    /// <param name="dimensions">Specific pixel dimensions to use, negative to base them on the image size</param>
    /// <returns></returns>
    public RenderTexture CreateAthleteTextureForImage(RawImage image, Vector2 dimensions)
    {
        //Get size
        Vector2 size = dimensions;
        if(dimensions.x < 0.0f || dimensions.y < 0.0f)
        {
            size = image.GetComponent<RectTransform>().GetPixelSize();
        }
        if (size.y == 0.0f || size.x == 0.0f)
        {
            size.y = 256.0f;
            size.x = size.y * PoseCamera.aspect;
        }

        //scale texture based on quality setting
        var depth = 16;
        //if quality is low then render at a lower resolution
        if (AppManager.QualityManager.IsLowRes)
            size *= 0.75f;
        //if quality is high lets assume they dont mind the performance hit and render at a higher resolution and depth
        if (AppManager.QualityManager.IsHighRes)
        {
            size *= 2;
            depth = 24;
        }

        //Create new target texture
        return new RenderTexture((int)size.x, (int)size.y, depth);
    }

    #region "Athlete Creation"

    /// <summary>
    /// Create an athlete model for the given athlete id
    /// </summary>
    /// <param name="athleteId">Id of the athlete</param>
    /// <param name="isOpponent">Is this being displayed as an opponent athlete</param>
    /// <param name="callback">Callback</param>
    public void CreateAthlete(int athleteId, bool isOpponent, AthleteCreated callback)
    {
        var definition = AppManager.DatabaseManager.AthleteDatabase[athleteId];
        var appearance = AppManager.DatabaseManager.AthleteAppearanceDatabase[athleteId];

        StartCoroutine(CreateAthleteCoroutine(definition, appearance, isOpponent, callback));
    }

    /// <summary>
    /// Create an athlete model for the given athlete
    /// </summary>
    /// <param name="athlete">Athlete definition</param>
    /// <param name="isOpponent">Is this being displayed as an opponent athlete</param>
    /// <param name="callback">Callback</param>
    public void CreateAthlete(AthleteInstance athlete, bool isOpponent, AthleteCreated callback)
    {
        StartCoroutine(CreateAthleteCoroutine(athlete.Definition, athlete.Appearance, isOpponent, callback));
    }

    IEnumerator CreateAthleteCoroutine(AthleteDefinition definition, AthleteAppearance appearance, bool isOpponent, AthleteCreated callback)
    {
        //Fall back to the default appearance
        if (appearance == null)
            appearance = AppManager.DatabaseManager.AthleteAppearanceDatabase[0];

        yield return new WaitForSeconds(0.0f);

        //Instantiate the instance
        var model = Instantiate(m_athletePrefab, m_spawnPos, Quaternion.identity) as GameObject;
        var amc = model.GetComponent<AthleteModelComponent>();

        if (amc == null)
        {
            MelriLor.Core.Log.Warning("No AthleteModelComponent on Athlete prefab");
            yield return null;
        }

        yield return new WaitForSeconds(0.0f);

        //Set visibilities and shape params
        HideObjects(model, appearance.ObjectVisibilities, true);
        SetBlendShapes(model, appearance.ShapeParams, false, true);

        //Set textures and colours
        SetMaterialProperties(model, appearance, definition.Number, isOpponent);
        amc.Initialise(definition, m_layerValues);

        model.transform.localPosition = Vector3.zero;

        callback.Invoke(model);
    }
    #endregion

    /// <summary>
    /// Sets up the given athlete model + appearance
    /// <remarks>Uses a coroutine to spread over several frames</remarks>
    /// </summary>
    /// <param name="athlete">The athlete instance</param>
    /// <param name="model">The model to setup</param>
    /// <param name="pose">The pose to use</param>
    /// <param name="callback">Callback to use on completion</param>
    /// <param name="centerHead">Should the model be centered at the head locator</param>
    /// <param name="isOpponent">Should the UseAlternateColorsForOpponent override be respected</param>
    public void SetupTeamAthlete(AthleteInstance athlete, GameObject model, ModelPoseMap pose, AthleteCreated callback = null, bool centerHead = false, bool isOpponent = false, bool skipMaterial = false)
    {
        StartCoroutine(SetupTeamAthleteCoroutine(athlete.Definition, athlete.Appearance, model, pose, callback, centerHead, isOpponent, skipMaterial));
    }

    IEnumerator SetupTeamAthleteCoroutine(AthleteDefinition definition, AthleteAppearance appearance, GameObject model, ModelPoseMap pose, AthleteCreated callback, bool centerHead, bool isOpponent, bool skipMaterial)
    {
        //Fall back to the default appearance
        if (appearance == null)
            appearance = AppManager.DatabaseManager.AthleteAppearanceDatabase[0];

        yield return new WaitForSeconds(0.0f);

        if (model == null)
        {
            MelriLor.Core.Log.Warning("Athlete model has probably been destroyed before SetupTeamAthleteCoroutine complete");
            yield break;
        }
        
        var amc = model.GetComponent<AthleteModelComponent>();

        if (amc == null)
        {
            MelriLor.Core.Log.Warning("No AthleteModelComponent on Athlete prefab");
            yield break;
        }

        //Set visibilities, pose, and shape params
        HideObjects(model, appearance.ObjectVisibilities, false);
        Pose(model, pose, definition.Position, appearance);
        SetBlendShapes(model, appearance.ShapeParams, false, amc.HelmetVisible);

        //Set textures and colours
        if (skipMaterial)
        {
            //Only apply a wrap light if we're skipping materials setup
            ApplyWrapLight(model);
        }
        else
        {
            SetMaterialProperties(model, appearance, definition.Number, isOpponent);
        }

        //Set Size
        var scale = ModelHelpers.GetModelScaleFromHeight(definition.Height);
        model.transform.localScale = scale;

        //Center based on head
        if (centerHead)
        {
            //We offset the model based on where the head locator is and where the original head locator was
            var scaledOffset = m_poseHeadOffset;
            scaledOffset.Scale(scale);
            scaledOffset -= m_poseHeadOffset;
            model.transform.localPosition = scaledOffset;
        }

        amc.Initialise(definition, m_layerValues);

        //Execute callback on creation
        if (callback != null)
            callback.Invoke(model);
    }


    #region "Athlete Images"
    /// <summary>
    /// Add an image configuration to be processed by the image creation queue
    /// </summary>
    /// <param name="imageConfig">Image configuration to process</param>
    public void TakeAthleteImage(AthleteImageConfig imageConfig)
    {
        if (PoseCamera == null)
            return;

        //Check validity of data
        if (imageConfig.Texture == null)
            return;
        if (imageConfig.Texture.width == 0 || imageConfig.Texture.height == 0)
            return;

        //If we are ready to start rendering, do so
        if (m_currentImage == null && m_pendingImages.Count == 0)
        {
            m_currentImage = imageConfig;
            m_currentImageCoroutine = StartCoroutine(TakeAthleteImageCoroutine());
        }
        //If the next item in the queue is the same texture, overwrite it
        else if (m_pendingImages.Count > 0 && m_pendingImages.Peek().Texture == imageConfig.Texture)
        {
            var last = m_pendingImages.Peek();
            last.Athlete = imageConfig.Athlete;
            last.IsOpponent = imageConfig.IsOpponent;
            last.ShowHelmet = imageConfig.ShowHelmet;
            last.Pose = imageConfig.Pose;
            last.Offset = imageConfig.Offset;
            last.SkipSetup = imageConfig.SkipSetup;
            last.CompletionCallback = imageConfig.CompletionCallback;
        }
        //Just add it to the queue
        else {
            m_pendingImages.Enqueue(imageConfig);
        }
    }

    /// <summary>
    /// Stop the current queue of images, cancelling pending and current jobs
    /// </summary>
    public void CancelAthleteImages()
    {
        if (m_currentImageCoroutine != null)
        {
            StopCoroutine(m_currentImageCoroutine);
            m_currentImageCoroutine = null;
        }
        m_currentImage = null;
        m_pendingImages.Clear();
    }

    IEnumerator TakeAthleteImageCoroutine()
    {
        //To spread across frames

        yield return new WaitForSeconds(0.0f);

        if (m_currentImage.Athlete == null || m_currentImage.Texture == null)
        {
            m_currentImage = null;
            yield break;
        }

        //Skip setup will just show our last one
        if (!m_currentImage.SkipSetup)
        {
            //Don't forget to reset the position!
            var appearance = m_currentImage.Athlete.Appearance;

            //Fall back to the default appearance
            if (appearance == null)
                appearance = AppManager.DatabaseManager.AthleteAppearanceDatabase[0];

            m_poseAthlete.transform.localPosition = Vector3.zero;

            //Set visibilities, pose, and shape params
            HideObjects(m_poseAthlete, appearance.ObjectVisibilities, false);
            SetBlendShapes(m_poseAthlete, appearance.ShapeParams, true, m_currentImage.ShowHelmet);
            Pose(m_poseAthlete, m_currentImage.Pose, m_currentImage.Athlete.Definition.Position, appearance);

            //Set textures and colours
            SetMaterialProperties(m_poseAthlete, appearance, m_currentImage.Athlete.Definition.Number, m_currentImage.IsOpponent);

            //Set Size
            var scale = ModelHelpers.GetModelScaleFromHeight(m_currentImage.Athlete.Definition.Height);
            m_poseAthlete.transform.localScale = scale;

            //Offset vertically to position with the head locator in the center of the image
            //We offset the model based on where the head locator is and where the original head locator was
            var scaledOffset = m_poseHeadOffset;
            scaledOffset.Scale(scale);
            scaledOffset -= m_poseHeadOffset;
            m_poseAthlete.transform.localPosition = scaledOffset + m_currentImage.Offset;

            m_poseAthleteComponent.Initialise(m_currentImage.Athlete.Definition, m_layerValues);

            yield return new WaitForSeconds(0.0f);

            if (m_currentImage.Athlete == null || m_currentImage.Texture == null)
            {
                m_currentImage = null;
                yield break;
            }
        }
        else
            m_poseAthlete.transform.localPosition = new Vector3(1000, 1000, -500);

        //Resize camera view to fit in the desired width
        var aspect = (float)m_currentImage.Texture.width / (float)m_currentImage.Texture.height;
        if (PoseCamera.aspect != aspect)
            PoseCamera.aspect = aspect;

        //Render to texture
        PoseCamera.targetTexture = m_currentImage.Texture;
        PoseCamera.Render();
        PoseCamera.targetTexture = null;

        //Execute completion callback
        if(m_currentImage.CompletionCallback != null)
            m_currentImage.CompletionCallback.Invoke();

        m_currentImage = null;
    }
    #endregion
    #region "Helpers"
    //Helper class to handle sequential display image position
    public class AthleteImageConfig
    {
        public RenderTexture Texture;       //Where to render to
        public AthleteInstance Athlete;     //Instance to use when rendering
        public ModelPoseMap Pose;           //Pose to render with
        public Vector3 Offset;              //Offset from the XZ plane
        public bool IsOpponent;             //Is this being displayed as an opponent athlete
        public bool ShowHelmet;             //Render the helmet, if this is false the hair is found in the helmet
        public bool SkipSetup;              //Skip setup steps at the beginning of this image, just for optimisation when multiple images taken at once
        public ImageRendered CompletionCallback;
    }

    //Helper to hide and show AthleteModelVisibleToggles under a given model, based on the ModelVisibility flags in the AthleteAppearance
    void HideObjects(GameObject model, bool[] modelVisibilities, bool removeHidden)
    {
        if (model == null)
            return;

        var toggles = model.GetComponentsInChildren<AthleteModelVisibleToggle>(true);
        if (toggles == null)
            return;

        for (int i = 0, count = toggles.Length; i < count; ++i)
        {
            if (toggles[i] == null)
                continue;

            if (toggles[i].Index >= modelVisibilities.Length)
            {
                MelriLor.Core.Log.Warning("Model Visibility Index Out of Bounds");
                continue;
            }

            if (!modelVisibilities[toggles[i].Index])
            {
                toggles[i].Hide();
                if (removeHidden)
                    Destroy(toggles[i].gameObject);
            }
            else
            {
                toggles[i].Show();
            }
        }
    }

    //Helper to pose a model
    bool Pose(GameObject model, ModelPoseMap pose, AthletePosition position, AthleteAppearance appearance)
    {
        if (pose >= ModelPoseMap.APM_MAX)
            return false;

        //Find the animator, if none found, no pose
        var anim = model.GetComponent<Animator>();
        if (anim == null)
            return false;

        //First check the appearance pose overrides
        var animName = appearance.GetPoseAnim(pose);

        //If not set
        if (string.IsNullOrEmpty(animName))
        {
            //Find an anim clip which matches this pose and position
            var clip = m_poseMap.GetPose(pose, position);
            if (clip == null)
                return false;
            animName = clip.name;
        }

        //Play the clip
        anim.Play(animName, 0);
        return true;
    }

    //Helper to get an index into the layers array
    int GetLayerIndex(string name)
    {
        for (int i = 0, count = AnimLayerNames.Length; i < count; ++i)
        {
            if (AnimLayerNames[i].Equals(name))
                return i;
        }
        return 0;
    }

    //Helper to set all the model blendshapes
    void SetBlendShapes(GameObject model, Vector2[] shapeParams, bool forTexture, bool helmetVisible = false)
    {
        //Find shape target mesh
        SkinnedMeshRenderer[] meshes;
        if (model == m_poseAthlete)
        {
            //Optimisation for cached pose
            meshes = m_poseAthleteRenderers;
        }
        else
        {
            meshes = model.GetComponentsInChildren<SkinnedMeshRenderer>(false);
        }

        //Reset animation layer targets
        for (int i = 0, ii = m_layerValues.Length; i < ii; ++i)
            m_layerValues[i] = 0.0f;

        //For each blend shape option
        for (int i = 0, count = m_shapeOptions.Count; i < count; ++i)
        {
            var option = m_shapeOptions[i];

            //Ignore if property is out of bounds
            if (option.PropertyId < 0 || option.PropertyId >= shapeParams.Length)
                continue;

            var param = shapeParams[option.PropertyId];

            if (helmetVisible && option.Name == "Ear Depth")
                param.x = 0.0f;

            //Write to animation layer weights - these are used to control materials properties in the final shader, but don't have any visibility except from script state
            for (int p = 0, pp = option.Params.Count; p < pp; ++p)
            {
                //Special case for ignoring values on a param level
                var blendParam = option.Params[p];
                if (blendParam.Animation == null)
                    continue;
                var layerIdx = GetLayerIndex(blendParam.Animation.name);

                //The desired weight is based on curve, discrete step, or evaluation of 1/3/sqrt2 barycentric coords based on each param
                float currentValue = m_layerValues[layerIdx];
                switch (option.OptionType)
                {
                    case BlendShapeMap.BlendShapeOptionType.Discrete:
                        if (param.x == p)
                            m_layerValues[layerIdx] = 1.0f;
                        break;
                    case BlendShapeMap.BlendShapeOptionType.OneDimensional:
                        m_layerValues[layerIdx] = Mathf.Max(currentValue, blendParam.Weighting.Evaluate(param.x));
                        break;
                    case BlendShapeMap.BlendShapeOptionType.TwoDimensional:
                        if (p % 2 == 0)
                            m_layerValues[layerIdx] = Mathf.Max(currentValue, blendParam.Weighting.Evaluate(param.x));
                        else
                            m_layerValues[layerIdx] = Mathf.Max(currentValue, blendParam.Weighting.Evaluate(param.y));
                        break;
                    case BlendShapeMap.BlendShapeOptionType.Barycentric:
                        var t = param.x;
                        if (p % 3 == 1)
                            t = param.y;
                        else if (p % 3 == 2)
                            t = new Vector2(1.0f - param.x, 1.0f - param.y).magnitude;
                        m_layerValues[layerIdx] = Mathf.Max(currentValue, blendParam.Weighting.Evaluate(t));
                        break;
                }
            }

            //For each option object name find the corresponding mesh instances
            for (int j = 0, jj = option.Objects.Count; j < jj; ++j)
            {
                var objName = option.Objects[j];
                bool startsWith = objName.LastIndexOf('*') > 0;

                if (startsWith)
                    objName = objName.TrimEnd('*');

                for (int k = 0, kk = meshes.Length; k < kk; ++k)
                {
                    var mesh = meshes[k];
                    
                    //Only target active meshes
                    if (!mesh.gameObject.activeSelf)
                        continue;

                    //If found, apply blendshape param weights
                    if ((startsWith && mesh.name.StartsWith(objName)) || (!startsWith && mesh.name == objName))
                    {
                        //For each target blendshape name, evaluate weight curves and set it
                        for (int p = 0, pp = option.Params.Count; p < pp; ++p)
                        {
                            var blendParam = option.Params[p];
                            var name = blendParam.Name;
                            int index = -1;

                            //Contains catch for starts with param names
                            if (name.IndexOf('*') >= 0)
                            {
                                name = name.Replace("*", string.Empty);
                                var sharedMesh = mesh.sharedMesh;
                                var blendShapeCount = sharedMesh.blendShapeCount;
                                for (int s = 0; s < blendShapeCount; ++s)
                                {
                                    if (sharedMesh.GetBlendShapeName(s).Contains(name))
                                    {
                                        index = s;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                index = mesh.sharedMesh.GetBlendShapeIndex(name);
                            }
                            if (index >= 0)
                            {
                                //The desired blendshape weight is based on curve, discrete step, or evaluation of 1/3/sqrt2 barycentric coords based on each param
                                switch (option.OptionType)
                                {
                                    case BlendShapeMap.BlendShapeOptionType.Discrete:
                                        mesh.SetBlendShapeWeight(index, param.x == p ? 100 : 0);
                                        break;
                                    case BlendShapeMap.BlendShapeOptionType.OneDimensional:
                                        mesh.SetBlendShapeWeight(index, blendParam.Weighting.Evaluate(param.x) * 100);
                                        break;
                                    case BlendShapeMap.BlendShapeOptionType.TwoDimensional:
                                        if (p % 2 == 0)
                                            mesh.SetBlendShapeWeight(index, blendParam.Weighting.Evaluate(param.x) * 100);
                                        else
                                            mesh.SetBlendShapeWeight(index, blendParam.Weighting.Evaluate(param.y) * 100);
                                        break;
                                    case BlendShapeMap.BlendShapeOptionType.Barycentric:
                                        var t = param.x;
                                        if (p % 3 == 1)
                                            t = param.y;
                                        else if (p % 3 == 2)
                                            t = new Vector2(1.0f - param.x, 1.0f - param.y).magnitude;
                                        mesh.SetBlendShapeWeight(index, blendParam.Weighting.Evaluate(t) * 100);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        //If needed setup the layer weights on the animation component
        if (forTexture)
        {
            var anim = model.GetComponent<Animator>();
            for (int i = 1, count = m_layerValues.Length; i < count; ++i)
            {
                anim.SetLayerWeight(i, m_layerValues[i]);
            }
        }
    }

    //Helper to setup all the model material property blocks
    void SetMaterialProperties(GameObject model, AthleteAppearance appearance, int athleteNumber, bool isOpponent)
    {
        //Check for existence of properties
        if (appearance.Textures == null || appearance.Colors == null)
        {
            MelriLor.Core.Log.Warning("AthleteAppearance {0} has no Textures or Colors", appearance.Id);
            return;
        }

        //Find material target mesh
        SkinnedMeshRenderer[] meshes;
        if (model == m_poseAthlete)
        {
            //Optimisation for cached pose
            meshes = m_poseAthleteRenderers;
        }
        else
        {
            meshes = model.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        }

        if (meshes.Length == 0)
            return;

        //Create our property block
        if (m_propertyBlock == null)
            m_propertyBlock = new MaterialPropertyBlock();
        var propBlock = m_propertyBlock;

        //Team design
        int teamDesign = 0;
        int teamColor = 0;
        var accentColor = ColorMap.MainColor.Red;
        if (isOpponent)
        {
            var opponent = AppManager.CurrentMatchMeta.Opponent;
            teamDesign = opponent.TeamDesign;
            teamColor = opponent.TeamColor;
            accentColor = m_colorMap.GetUserTeamColors().MainColor;
        }
        else
        {
            var user = AppManager.User;
            teamDesign = user.TeamDesign;
            teamColor = user.TeamColor;
        }

        Color teamColorPrimary = Color.red;
        Color teamColorTertiary = Color.green;
        Color teamColorSecondary = Color.blue;

        if (teamDesign >= m_colorMap.TeamDesigns.Length)
            teamDesign = 0;

        if (teamDesign < m_colorMap.TeamDesigns.Length)
        {
            var design = m_colorMap.TeamDesigns[teamDesign];

            var channels = SafeLoadTextureResource(design.StripChannels);
            var specChannels = SafeLoadTextureResource(design.Specular);
            var numbers = SafeLoadTextureResource(design.NumbersStrip);
            var props = SafeLoadTextureResource(design.PropStrip);

            propBlock.SetTexture(ModelHelpers.UniformChannelsTextureProp, channels);
            propBlock.SetTexture(ModelHelpers.UniformSpecTextureProp, specChannels);
            propBlock.SetTexture(ModelHelpers.NumberChannelsTextureProp, numbers);
            propBlock.SetTexture(ModelHelpers.PropChannelsTextureProp, props);

            if (teamColor >= design.Colors.Length)
                teamColor = 0;

            if (teamColor < design.Colors.Length)
            {
                var color = design.Colors[teamColor];

                teamColorPrimary = isOpponent ? color.GetOpponentPrimary(accentColor) : color.Primary;
                teamColorTertiary = color.Tertiary;
                teamColorSecondary = isOpponent ? color.GetOpponentSecondary(accentColor) : color.Secondary;
                var numColorPrimary = isOpponent ? color.GetOpponentNumberPrimary(accentColor) : color.NumberPrimary;
                var numColorOutline = isOpponent ? color.GetOpponentNumberOutline(accentColor) : color.NumberOutline;

                propBlock.SetColor(ModelHelpers.TeamColor01Prop, teamColorPrimary);
                propBlock.SetColor(ModelHelpers.TeamColor02Prop, teamColorTertiary);
                propBlock.SetColor(ModelHelpers.TeamColor03Prop, teamColorSecondary);
                propBlock.SetColor(ModelHelpers.NumberColor01Prop, numColorPrimary);
                propBlock.SetColor(ModelHelpers.NumberColor02Prop, numColorOutline);
            }
            else
            {
                MelriLor.Core.Log.Warning("Team Color {0} does not exist", teamColor);
            }
        }
        else
        {
            MelriLor.Core.Log.Warning("Team design {0} does not exist", teamDesign);
        }

        //Name number
        propBlock.SetFloat(ModelHelpers.AthleteNumberProp, athleteNumber);

        //Skin data
        int skinTexture = 0;
        if (0 < appearance.Textures.Length)
            skinTexture = appearance.Textures[0];
        else
            MelriLor.Core.Log.Warning("AthleteAppearance {0} Textures array has incorrect size", appearance.Id);
        int skinTint = 0;
        if (0 < appearance.Colors.Length)
            skinTint = appearance.Colors[0];
        else
            MelriLor.Core.Log.Warning("AthleteAppearance {0} Colors array has incorrect size", appearance.Id);


        if (skinTexture < m_colorMap.SkinTints.Length)
        {
            ColorMap.SkinTint tint = m_colorMap.SkinTints[skinTexture];

            var head = SafeLoadTextureResource(tint.HeadDiffTexture);
            var body = SafeLoadTextureResource(tint.BodyDiffTexture);

            propBlock.SetTexture(ModelHelpers.HeadDiffuseTextureProp, head);
            propBlock.SetTexture(ModelHelpers.BodyDiffuseTextureProp, body);
            if (skinTint < tint.Tints.Length)
            {
                propBlock.SetColor(ModelHelpers.SkinTintProp, tint.Tints[skinTint]);
            }
            else
            {
                MelriLor.Core.Log.Warning("Skin Color {0} does not exist", skinTint);
            }
        }
        else
        {
            MelriLor.Core.Log.Warning("Skin Texture {0} does not exist", skinTexture);
        }

        //Hair
        int hairStyle = 0;
        if (4 < appearance.Colors.Length)
            hairStyle = appearance.Colors[4];
        else
            MelriLor.Core.Log.Warning("AthleteAppearance {0} Colors array has incorrect size", appearance.Id);
        Color color01 = Color.red, color02 = Color.green, color03 = Color.blue;
        if (hairStyle < m_colorMap.HairColors.Length)
        {
            ColorMap.HairColorPallete col = m_colorMap.HairColors[hairStyle];
            color01 = col.Color01;
            color02 = col.Color02;
            color03 = col.Color03;
        }
        else
        {
            MelriLor.Core.Log.Warning("Hair Color {0} does not exist", hairStyle);
        }

        //Prop Colours
        Color propColor01 = Color.white, propColor02 = Color.black;
        int propStyle = 0;
        if (5 < appearance.Colors.Length)
            propStyle = appearance.Colors[5];
        else
            MelriLor.Core.Log.Warning("AthleteAppearance {0} Colors array has incorrect size", appearance.Id);
        if (propStyle < m_colorMap.PropColors.Length)
        {
            ColorMap.PropColorPallete col = m_colorMap.PropColors[propStyle];
            propColor01 = col.Color01;
            propColor02 = col.Color02;
        }
        else
        {
            MelriLor.Core.Log.Warning("Prop Color {0} does not exist", propStyle);
        }

        int hairPattern = 0;
        if (2 < appearance.Colors.Length)
            hairPattern = appearance.Colors[2];
        else
            MelriLor.Core.Log.Warning("AthleteAppearance {0} Colors array has incorrect size", appearance.Id);
        int hairVariant = 0;
        if (3 < appearance.Colors.Length)
            hairVariant = appearance.Colors[3];
        else
            MelriLor.Core.Log.Warning("AthleteAppearance {0} Colors array has incorrect size", appearance.Id);
        if (hairPattern < m_colorMap.HairStyles.Length && hairPattern >= 0)
        {
            ColorMap.HairStyle pat = m_colorMap.HairStyles[hairPattern];
            if (hairVariant >= pat.Variants.Length)
                hairVariant = 0;

            if (hairVariant < pat.Variants.Length)
            {
                ColorMap.HairVariant var = pat.Variants[hairVariant];

                switch (var.RChannel)
                {
                case ColorMap.HairVariant.Source.HairColor01:
                    propBlock.SetColor(ModelHelpers.HairColor01Prop, color01);
                    break;
                case ColorMap.HairVariant.Source.HairColor02:
                    propBlock.SetColor(ModelHelpers.HairColor01Prop, color02);
                    break;
                case ColorMap.HairVariant.Source.HairColor03:
                    propBlock.SetColor(ModelHelpers.HairColor01Prop, color03);
                    break;
                case ColorMap.HairVariant.Source.TeamColor01:
                        propBlock.SetColor(ModelHelpers.HairColor01Prop, teamColorPrimary);
                        break;
                case ColorMap.HairVariant.Source.TeamColor02:
                        propBlock.SetColor(ModelHelpers.HairColor01Prop, teamColorTertiary);
                        break;
                case ColorMap.HairVariant.Source.TeamColor03:
                        propBlock.SetColor(ModelHelpers.HairColor01Prop, teamColorSecondary);
                        break;
                case ColorMap.HairVariant.Source.PropColor01:
                    propBlock.SetColor(ModelHelpers.HairColor01Prop, propColor01);
                    break;
                case ColorMap.HairVariant.Source.PropColor02:
                    propBlock.SetColor(ModelHelpers.HairColor01Prop, propColor02);
                    break;
                }

                switch (var.GChannel)
                {
                case ColorMap.HairVariant.Source.HairColor01:
                    propBlock.SetColor(ModelHelpers.HairColor02Prop, color01);
                    break;
                case ColorMap.HairVariant.Source.HairColor02:
                    propBlock.SetColor(ModelHelpers.HairColor02Prop, color02);
                    break;
                case ColorMap.HairVariant.Source.HairColor03:
                    propBlock.SetColor(ModelHelpers.HairColor02Prop, color03);
                    break;
                case ColorMap.HairVariant.Source.TeamColor01:
                        propBlock.SetColor(ModelHelpers.HairColor02Prop, teamColorPrimary);
                        break;
                case ColorMap.HairVariant.Source.TeamColor02:
                        propBlock.SetColor(ModelHelpers.HairColor02Prop, teamColorTertiary);
                        break;
                case ColorMap.HairVariant.Source.TeamColor03:
                        propBlock.SetColor(ModelHelpers.HairColor02Prop, teamColorSecondary);
                        break;
                case ColorMap.HairVariant.Source.PropColor01:
                    propBlock.SetColor(ModelHelpers.HairColor02Prop, propColor01);
                    break;
                case ColorMap.HairVariant.Source.PropColor02:
                    propBlock.SetColor(ModelHelpers.HairColor02Prop, propColor02);
                    break;
                }

                switch (var.BChannel)
                {
                case ColorMap.HairVariant.Source.HairColor01:
                    propBlock.SetColor(ModelHelpers.HairColor03Prop, color01);
                    break;
                case ColorMap.HairVariant.Source.HairColor02:
                    propBlock.SetColor(ModelHelpers.HairColor03Prop, color02);
                    break;
                case ColorMap.HairVariant.Source.HairColor03:
                    propBlock.SetColor(ModelHelpers.HairColor03Prop, color03);
                    break;
                case ColorMap.HairVariant.Source.TeamColor01:
                        propBlock.SetColor(ModelHelpers.HairColor03Prop, teamColorPrimary);
                        break;
                case ColorMap.HairVariant.Source.TeamColor02:
                        propBlock.SetColor(ModelHelpers.HairColor03Prop, teamColorTertiary);
                        break;
                case ColorMap.HairVariant.Source.TeamColor03:
                        propBlock.SetColor(ModelHelpers.HairColor03Prop, teamColorSecondary);
                        break;
                case ColorMap.HairVariant.Source.PropColor01:
                    propBlock.SetColor(ModelHelpers.HairColor03Prop, propColor01);
                    break;
                case ColorMap.HairVariant.Source.PropColor02:
                    propBlock.SetColor(ModelHelpers.HairColor03Prop, propColor02);
                    break;
                }
            }
            else
            {
                MelriLor.Core.Log.Warning("Hair Variant {0} does not exist", hairVariant);
            }
        }

        //Facial Hair
        int facialHair = 0;
        if (1 < appearance.Textures.Length)
            facialHair = appearance.Textures[1];
        else
            MelriLor.Core.Log.Warning("AthleteAppearance {0} Textures array has incorrect size", appearance.Id);
        int facialColor = 0;
        if (1 < appearance.Colors.Length)
            facialColor = appearance.Colors[1];
        else
            MelriLor.Core.Log.Warning("AthleteAppearance {0} Colors array has incorrect size", appearance.Id);
        if (facialHair >= 0 && facialHair < m_colorMap.FacialHairTextures.Length && facialColor < m_colorMap.FacialHairTints.Length)
        {
            var texture = SafeLoadTextureResource(m_colorMap.FacialHairTextures[facialHair]);
            var colors = m_colorMap.FacialHairTints[facialColor];

            propBlock.SetFloat(ModelHelpers.UseFacialHairProp, 1);
            propBlock.SetTexture(ModelHelpers.FacialHairTextureProp, texture);
            propBlock.SetColor(ModelHelpers.FacialHairDarkTintProp, colors.DarkColor);
            propBlock.SetColor(ModelHelpers.FacialHairLightTintProp, colors.LightColor);
        }
        else
        {
            propBlock.SetFloat(ModelHelpers.UseFacialHairProp, 0);
        }

        //Eyebrows needs specific facial hair color
        int eyebrows = 0;
        if (2 < appearance.Textures.Length)
            eyebrows = appearance.Textures[2];
        else
            MelriLor.Core.Log.Warning("AthleteAppearance {0} Textures array has incorrect size", appearance.Id);
        if (eyebrows >= 0 && eyebrows < m_colorMap.EyebrowTextures.Length)
        {
            var texture = SafeLoadTextureResource(m_colorMap.EyebrowTextures[eyebrows]);
            propBlock.SetTexture(ModelHelpers.EyebrowsTextureProp, texture);
        }
        int eyebrowColor = 0;
        if (7 < appearance.Colors.Length)
            eyebrowColor = appearance.Colors[7];
        else
            MelriLor.Core.Log.Warning("AthleteAppearance {0} Colors array has incorrect size", appearance.Id);
        if (eyebrowColor >= 0 && eyebrowColor < m_colorMap.FacialHairTints.Length)
        {
            var colors = m_colorMap.FacialHairTints[eyebrowColor];

            propBlock.SetColor(ModelHelpers.EyebrowsLightTintProp, colors.LightColor);
            propBlock.SetColor(ModelHelpers.EyebrowsDarkTintProp, colors.DarkColor);
        }

        //Face paint
        if (0 < appearance.Decals.Length)
        {
            var decalConfig = appearance.Decals[0];
            if (decalConfig.Decal >= 0 && decalConfig.Decal < m_colorMap.FaceDecals.Length)
            {
                var decal = m_colorMap.FaceDecals[decalConfig.Decal];
                var texConfig = decal.DecalTextures[decalConfig.Texture];
                var texture = SafeLoadTextureResource(texConfig.Texture);
                var offsetAndScale = new Vector4(texConfig.Slicing.x, texConfig.Slicing.y, decal.Offset.x, decal.Offset.y);

                propBlock.SetFloat(ModelHelpers.UseFacePaintProp, 1);
                propBlock.SetTexture(ModelHelpers.FacePaintTextureProp, texture);
                propBlock.SetVector(ModelHelpers.FacePaintSliceOffsetProp, offsetAndScale);
                propBlock.SetFloat(ModelHelpers.FacePaintScaleXProp, decal.Scale.x);
                propBlock.SetFloat(ModelHelpers.FacePaintScaleYProp, decal.Scale.y);
                propBlock.SetFloat(ModelHelpers.FacePaintTileProp, (float)decalConfig.Tile);
            }
            else
            {
                propBlock.SetFloat(ModelHelpers.UseFacePaintProp, 0);
            }
        }
        else
        {
            propBlock.SetFloat(ModelHelpers.UseFacePaintProp, 0);
            MelriLor.Core.Log.Warning("AthleteAppearance {0} Decals array has incorrect size", appearance.Id);
        }

        //other decals
        var skinOffset = new Vector4();
        var skinScale = new Vector4();
        var skinSlice = new Vector4();
        bool anyDecals = false;
        if (1 < appearance.Decals.Length)
        {
            var decalConfig = appearance.Decals[1];
            if (decalConfig.Decal >= 0 && decalConfig.Decal < m_colorMap.BodyDecals.Length)
            {
                anyDecals = true;
                var decal = m_colorMap.BodyDecals[decalConfig.Decal];
                var texConfig = decal.DecalTextures[decalConfig.Texture];
                var texture = SafeLoadTextureResource(texConfig.Texture);
                skinOffset.x = decal.Offset.x;
                skinOffset.y = decal.Offset.y;
                skinScale.x = decal.Scale.x;
                skinScale.y = decal.Scale.y;
                skinSlice.x = texConfig.Slicing.x;
                skinSlice.y = texConfig.Slicing.y;

                propBlock.SetFloat(ModelHelpers.UseSkinDecal01Prop, 1);
                propBlock.SetTexture(ModelHelpers.SkinDecal01TextureProp, texture);
                propBlock.SetFloat(ModelHelpers.SkinDecal01TileProp, (float)decalConfig.Tile);
            }
            else
            {
                propBlock.SetFloat(ModelHelpers.UseSkinDecal01Prop, 0);
            }
        }
        else
        {
            propBlock.SetFloat(ModelHelpers.UseSkinDecal01Prop, 0);
            MelriLor.Core.Log.Warning("AthleteAppearance {0} Decals array has incorrect size", appearance.Id);
        }

        if (2 < appearance.Decals.Length)
        {
            var decalConfig = appearance.Decals[2];
            if (decalConfig.Decal >= 0 && decalConfig.Decal < m_colorMap.BodyDecals.Length)
            {
                anyDecals = true;
                var decal = m_colorMap.BodyDecals[decalConfig.Decal];
                var texConfig = decal.DecalTextures[decalConfig.Texture];
                var texture = SafeLoadTextureResource(texConfig.Texture);
                skinOffset.z = decal.Offset.x;
                skinOffset.w = decal.Offset.y;
                skinScale.z = decal.Scale.x;
                skinScale.w = decal.Scale.y;
                skinSlice.z = texConfig.Slicing.x;
                skinSlice.w = texConfig.Slicing.y;

                propBlock.SetFloat(ModelHelpers.UseSkinDecal02Prop, 1);
                propBlock.SetTexture(ModelHelpers.SkinDecal02TextureProp, texture);
                propBlock.SetFloat(ModelHelpers.SkinDecal02TileProp, (float)decalConfig.Tile);
            }
            else
            {
                propBlock.SetFloat(ModelHelpers.UseSkinDecal02Prop, 0);
            }
        }
        else
        {
            propBlock.SetFloat(ModelHelpers.UseSkinDecal02Prop, 0);
            MelriLor.Core.Log.Warning("AthleteAppearance {0} Decals array has incorrect size", appearance.Id);
        }

        if (anyDecals)
        {
            propBlock.SetVector(ModelHelpers.SkinDecalOffsetProp, skinOffset);
            propBlock.SetVector(ModelHelpers.SkinDecalScaleProp, skinScale);
            propBlock.SetVector(ModelHelpers.SkinDecalSliceProp, skinSlice);
        }

        //Set light direction for faux lighting and specular highlighting
        var lightDir = -WrapLight.transform.forward;
        propBlock.SetVector(ModelHelpers.WrapLightDirProp, lightDir);
        propBlock.SetColor(ModelHelpers.WrapLightColorProp, WrapLight.color);

        //Apply to all mesh parts
        for (int i = 0, count = meshes.Length; i < count; ++i)
        {
            meshes[i].SetPropertyBlock(propBlock);
        }
    }

    void ApplyWrapLight(GameObject model)
    {
        //Find material target mesh
        var meshes = model.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        var propBlock = new MaterialPropertyBlock();

        //Only apply wrap light direciton
        var lightDir = -WrapLight.transform.forward;
        lightDir.z = -lightDir.z;
        propBlock.SetVector(ModelHelpers.WrapLightDirProp, lightDir);
        propBlock.SetColor(ModelHelpers.WrapLightColorProp, WrapLight.color);

        //Apply to all mesh parts
        for (int i = 0, count = meshes.Length; i < count; ++i)
        {
            meshes[i].SetPropertyBlock(propBlock);
        }
    }

    #endregion

    #region "Internal State"
    //The prefab to instantiate
    GameObject m_athletePrefab;

    //Blend shapes available
    BlendShapeMap m_blendShapeMap;
    //Colors available
    ColorMap m_colorMap;
    //Poses available
    PoseMap m_poseMap;
    
    //All the blendshape options
    List<BlendShapeMap.BlendShapeOption> m_shapeOptions;

    //Where to spawn in the world
    Vector3 m_spawnPos;

    //Animation layer weights
    float[] m_layerValues;

    //Cached athlete for posing
    GameObject m_poseAthlete;
    //Cached athlete component for posing
    AthleteModelComponent m_poseAthleteComponent;
    //Cached athlete renderers for posing
    SkinnedMeshRenderer[] m_poseAthleteRenderers;
    //Cached athlete material block for setting up material in
    MaterialPropertyBlock m_propertyBlock;

    //Image Rendering queue, queues up any requests if we become busy, who says ui doesn't require multithreading? :D
    Queue<AthleteImageConfig> m_pendingImages;
    AthleteImageConfig m_currentImage;
    Coroutine m_currentImageCoroutine;
    //Cached athlete head locator (to be used for positioning during pose and other rendering)
    Transform m_poseHeadLocator;
    Vector3 m_poseHeadOffset;

    //Texture preloading list
    List<Texture2D> m_preloadedTextures;
    #endregion
}
