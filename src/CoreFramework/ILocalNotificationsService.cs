// shell: to be written
using UnityEngine;

namespace CoreFramework {
    public interface ILocalNotificationsService { }
}
