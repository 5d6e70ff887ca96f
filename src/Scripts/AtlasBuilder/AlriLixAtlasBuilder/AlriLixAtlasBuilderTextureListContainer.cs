using System;

/// <summary>
/// Container of the source textures an AlriLixAtlasBuilder builds its atlases from.
/// </summary>
[Serializable]
public class AlriLixAtlasBuilderTextureListContainer
{
}
