/*
 * Binds one shared CastlePreparation, plus a single port object and a single academy object, each
 * created from its serialized prefab when first resolved.
 */
using NorsaVio.Environment.Map.Object.Decoration;
using UnityEngine;
using Zenject;

namespace NorsaVio.Territories
{
    public class TerritoriesInstaller : MonoInstaller
    {
        [SerializeField] private PortObject _portPrefab;
        [SerializeField] private AcademyObject _academyPrefab;
        
        public override void InstallBindings()
        {
            Container.Bind<CastlePreparation>().AsSingle();
            Container.Bind<PortObject>().FromComponentInNewPrefab(_portPrefab).AsSingle();
            Container.Bind<AcademyObject>().FromComponentInNewPrefab(_academyPrefab).AsSingle();
        }
    }
}
